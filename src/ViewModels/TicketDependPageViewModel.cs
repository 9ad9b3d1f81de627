/*
 * View model for a page whose back and refresh commands run empty actions, holding no state.
 */
using Xamarin.Forms;

namespace LanroTra.ViewModels
{
    public class TicketDependPageViewModel : BindableObject
    {
        #region Command
        /// <summary>
        /// Each read of this property builds a fresh Command.
        /// </summary>
        public Command BackCommand =>
            new Command(() =>
            {

            });

        public Command RefreshCommand =>
            new Command(() =>
            {

            });
        #endregion

        #region Constructor
        public TicketDependPageViewModel()
        {

        }
        #endregion
    }
}
