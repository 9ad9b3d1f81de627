/*
 * Access token data: token type, lifetime as an int, user name, and issue and expiry times as
 * strings.
 */
namespace LanroTra.Models
{
	public class TokenModel
	{
		public string access_token { get; set; }
		public string token_type { get; set; }
		public int expires_in { get; set; }
		public string userName { get; set; }
		public string issued { get; set; }
		public string expires { get; set; }
	}
}
