using LanroTra.CustomStyles;
using ImageCircle.Forms.Plugin.Abstractions;
using Xamarin.Forms;

namespace LanroTra.Views.TicketDetailPages
{
    public partial class TicketCommentPage : ContentPage
    {
        #region DataTemplates
        /// <summary>
        /// Builds the header for each comment group: avatar, the bound "Label" text and a
        /// theme-coloured divider. The factory runs once per rendered header, so every header gets
        /// its own views.
        /// </summary>
        private DataTemplate CreateCommentHeaderTemplate()
        {
            // Each view must be created inside the lambda; a view built outside it would be shared
            // by every header, and a view can have only one parent.
            return new DataTemplate(() =>
            {
                // The fixed and minimum 40 by 40 size keeps the avatar round and stops the Auto
                // column from shrinking it to zero.
                var avatarImage = new CircleImage
                {
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 40,
                    WidthRequest = 40,
                    MinimumHeightRequest = 40,
                    MinimumWidthRequest = 40,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill,
                    Source = "avatar_placeholder.png"
                };

                var avatarLayout = new StackLayout
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                Grid.SetRow(avatarLayout, 0);
                Grid.SetColumn(avatarLayout, 0);
                avatarLayout.Children.Add(avatarImage);

                var titleLabel = new Label
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(titleLabel, 0);
                Grid.SetColumn(titleLabel, 1);
                // Binds to a property named "Label" on the group item; if that property is
                // missing, the title stays empty and nothing is thrown.
                titleLabel.SetBinding(Label.TextProperty, "Label");

                var headerGrid = new Grid
                {
                    Padding = new Thickness(5),
                    RowSpacing = 0,
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Star }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };
                headerGrid.Children.Add(avatarLayout);
                headerGrid.Children.Add(titleLabel);

                // The theme colour is read when the template creates its views, so changing the
                // resource later does not recolour headers already shown.
                var separator = new BoxView
                {
                    BackgroundColor = GetThemeColor(),
                    HeightRequest = 1.5,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.End
                };

                var contentLayout = new StackLayout
                {
                    Padding = new Thickness(0),
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                contentLayout.Children.Add(headerGrid);
                contentLayout.Children.Add(separator);

                var rootLayout = new StackLayout
                {
                    Padding = new Thickness(0),
                    HorizontalOptions = LayoutOptions.Fill,
                    Spacing = 0
                };
                rootLayout.Children.Add(contentLayout);

                return rootLayout;
            });
        }

        /// <summary>
        /// Returns a ViewCell rather than a bare view, because list rows must be cells; the light
        /// gray is the highlight for a selected attachment.
        /// </summary>
        private DataTemplate CreateAttachmentItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var attachmentView = new SingleAttachmentItemView
                {
                    BackgroundColor = Color.White
                };

                var cell = new CustomViewCell();
                cell.SetValue(CustomViewCell.SelectedItemBackgroundColorProperty, Color.LightGray);
                cell.View = attachmentView;

                return cell;
            });
        }

        private Color GetThemeColor()
        {
            // A page-level "ThemeColor" takes precedence; otherwise the application resource is
            // used, which throws if the key is absent or the value is not a Color.
            if (Resources != null && Resources.TryGetValue("ThemeColor", out var pageValue))
                return (Color)pageValue;

            return (Color)Application.Current.Resources["ThemeColor"];
        }
        #endregion
    }
}
