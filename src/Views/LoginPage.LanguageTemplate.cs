/*
 * Builds the row template for the login page's language list, where each row shows a flag image
 * and a name bound to an item's FlagImageFileName and Name, and its background color follows the
 * item's "selected" value through a converter found by key in the page's resources, then the
 * application's.
 */
using LanroTra.CustomStyles;
using LanroTra.ViewModels;
using FFImageLoading.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanroTra.Views
{
	public partial class LoginPage : ContentPage
	{
        private DataTemplate CreateLanguageItemTemplate()
        {
            // The factory runs once per created cell, so every row gets its own cell, layout,
            // image and label.
            return new DataTemplate(() =>
            {
                var cell = new CustomViewCell();
                cell.SetValue(CustomViewCell.SelectedItemBackgroundColorProperty, Color.LightGray);

                var rowLayout = new StackLayout
                {
                    Padding = new Thickness(5),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // When FindConverter returns null, this binding carries no converter.
                rowLayout.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("selected", converter: FindConverter("BoolToColorConverter")));

                var flagImage = new CustomImage
                {
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 20,
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 25
                };
                flagImage.SetBinding(CachedImage.SourceProperty, "FlagImageFileName");
                rowLayout.Children.Add(flagImage);

                var nameLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    VerticalOptions = LayoutOptions.Center
                };
                nameLabel.SetBinding(Label.TextProperty, "Name");
                rowLayout.Children.Add(nameLabel);

                cell.View = rowLayout;
                return cell;
            });
        }

        /// <summary>
        /// A key held in page resources wins over the application's, and a page value that is not
        /// an IValueConverter returns null without checking the application resources.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var pageValue))
                return pageValue as IValueConverter;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out var appValue))
                return appValue as IValueConverter;
            return null;
        }
    }
}
