/*
 * Builds in code one row cell for an order's line items: a two-column grid showing the line's name
 * and buying quantity in the theme colour, inside a custom view cell. Each call returns new views,
 * so rows share none.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LanroTra.Models;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using LanroTra.ViewModels;
using LanroTra.Services;

namespace LanroTra.Views.TicketDetailPages
{
    public partial class TicketDependPage : ContentPage
    {
        /// <summary>
        /// The order-line row of an order card's nested list (DependencyOrderTemplate).
        /// </summary>
        private sealed class OrderLineItemTemplate
        {
            internal object LoadDataTemplate()
            {
                Grid grid = new Grid();
                // The star column takes the width the auto column leaves, so the quantity keeps
                // its natural width on the right and the name gets the rest.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                // ThemeColor must exist in the app resources and hold a Color, or building the row
                // throws.
                var nameLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)), HorizontalOptions = LayoutOptions.Center, TextColor = (Color)App.Current.Resources["ThemeColor"] };
                // Bindings resolve by property name against the cell's binding context.
                nameLabel.SetBinding(Label.TextProperty, "Name");
                var nameColumn = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Center };
                nameColumn.Children.Add(nameLabel);

                var quantityLabel = new Label { FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)), HorizontalOptions = LayoutOptions.Center, TextColor = (Color)App.Current.Resources["ThemeColor"] };
                quantityLabel.SetBinding(Label.TextProperty, "BuyingQuantity");
                var quantityColumn = new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Center };
                quantityColumn.Children.Add(quantityLabel);

                // Both sit in row 0; columns follow the definitions above.
                grid.Children.Add(nameColumn, 0, 0);
                grid.Children.Add(quantityColumn, 1, 0);

                return new LanroTra.CustomStyles.CustomViewCell
                {
                    SelectedItemBackgroundColor = Color.White,
                    View = grid
                };
            }
        }
     }
}
