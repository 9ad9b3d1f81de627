/*
 * Empty view model for the login page, with no state or commands.
 */
namespace LanroTra.ViewModels
{
    public class LoginPageViewModel
    {
        #region Constructor
        public LoginPageViewModel()
        {
        }
        #endregion
    }
}
