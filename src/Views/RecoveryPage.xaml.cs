/*
 * A Xamarin.Forms page that enables and restyles its recovery button only while both the username
 * and userpassword entries hold text. The constructor and the text-change handler apply the same
 * check, and a tap gesture opens the login page modally.
 */
using Xamarin.Forms;

namespace LanroTra.Views {
	[global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
	public partial class RecoveryPage : global::Xamarin.Forms.ContentPage {
		
		public RecoveryPage () {
			InitializeComponent ();
			// The binding context is an anonymous object, and its IsBusy property is read-only, so
			// bindings to it never see a change.
			this.BindingContext = new { IsBusy = false };
			// This check runs after InitializeComponent because the named controls exist only from
			// that point on.
			if(!string.IsNullOrEmpty(username.Text) && !string.IsNullOrEmpty(userpassword.Text)){
                Recoverybtn.IsEnabled = true;
				Recoverybtn.BackgroundColor = Color.Transparent;
				Recoverybtn.TextColor = Color.White;
            }else{
                Recoverybtn.IsEnabled = false;
				Recoverybtn.BackgroundColor = Color.LightGray;
				// "ThemeColor" must be defined in the application resources, or this lookup
				// throws.
				Recoverybtn.TextColor = (Color)Application.Current.Resources["ThemeColor"];
            }
		}

        private async void GotoLogin_TapGestureRecognizer_Tapped (object sender, global::System.EventArgs e)
        {
            // The page is pushed modally, so this page stays beneath it on the modal stack.
            await Navigation.PushModalAsync(new LoginPage()); 
        }
		
		private async void Recoverybtn_Clicked (object sender, global::System.EventArgs e)
        {
            
        }

		private async void credential_TextChange(object sender, global::System.EventArgs e)
        {
            // This repeats the constructor's rule, so any change to the enable condition or the
            // styling must be made in both places.
            if(!string.IsNullOrEmpty(username.Text) && !string.IsNullOrEmpty(userpassword.Text)){
                Recoverybtn.IsEnabled = true;
				Recoverybtn.BackgroundColor = Color.Transparent;
				Recoverybtn.TextColor = Color.White;
            }else{
                Recoverybtn.IsEnabled = false;
				Recoverybtn.BackgroundColor = Color.LightGray;
				Recoverybtn.TextColor = (Color)Application.Current.Resources["ThemeColor"];
            }
        }		
	}
}
