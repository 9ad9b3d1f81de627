namespace LanroTra.Models
{
	/// <summary>
	/// What the login form held, kept while the page is rebuilt in another language.
	/// </summary>
	public class LoginFormModel
	{
		public string UserName { get; set; }
		public string Password { get; set; }
		public bool RememberMe { get; set; }
	}

	/// <summary>
	/// The sign-in answer: the token fields of TokenModel beside Success and Message.
	/// </summary>
	public class LoginModel : TokenModel
	{
		public bool Success { get; set; }
		public string Message { get; set; }
	}

	public class CustomerInfoModel : BaseModel
	{
		public string EmployeeFullName { get; set; }
		public string Function { get; set; }
		public string AvatarUrl { get; set; }
	}
}
