using LanroTra.Model;
using LanroTra.Services;
using LanroTra.ViewModel;
using ImageCircle.Forms.Plugin.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanroTra.Views.TicketDetailPages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TicketCommentPage : ContentPage
    {
        private DataTemplate CreateWatcherItemTemplate()
        {
            // The factory lambda runs once per realized row, so every watcher gets its own views,
            // bindings and Invoked subscription; nothing built here is shared between rows.
            return new DataTemplate(() =>
            {
                var itemLayout = new StackLayout
                {
                    Padding = new Thickness(0),
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.Fill,
                    Spacing = 0
                };

                // Fixed 100-unit width sets how far the row must be swiped to fully reveal the
                // delete action.
                var deleteGrid = new Grid
                {
                    Padding = new Thickness(5),
                    BackgroundColor = GetThemeColor(),
                    WidthRequest = 100
                };
                // Star row takes the height left over after the Auto label row, so the icon is
                // centred in the remaining space above the text.
                deleteGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                deleteGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var deleteImage = new Image
                {
                    HeightRequest = 35,
                    HorizontalOptions = LayoutOptions.Center,
                    MinimumHeightRequest = 35,
                    Source = ImageSource.FromFile("swipebtndelete"),
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(deleteImage, 0);
                deleteGrid.Children.Add(deleteImage);

                var deleteLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center,
                    Text = "Delete",
                    TextColor = Color.White,
                    VerticalOptions = LayoutOptions.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(deleteLabel, 1);
                deleteGrid.Children.Add(deleteLabel);

                var deleteItem = new SwipeItemView { Content = deleteGrid };
                // The row's Value is carried on ClassId so the shared Invoked handler can tell
                // which watcher the swiped item belongs to.
                deleteItem.SetBinding(Element.ClassIdProperty, new Binding("Value"));
                // One handler serves all rows; it relies on the ClassId bound above rather than on
                // any captured state.
                deleteItem.Invoked += removeWatcher_Button_Clicked;

                var rightItems = new SwipeItems();
                rightItems.Add(deleteItem);

                var contentLayout = new StackLayout
                {
                    Padding = new Thickness(0),
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };

                var contentGrid = new Grid
                {
                    Padding = new Thickness(5),
                    RowSpacing = 0
                };
                // A single star row lets the avatar and name share one line, each centred
                // vertically.
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                // Auto keeps the avatar column at the 40-unit image size; the star column gives
                // the name all remaining width.
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                contentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var avatarLayout = new StackLayout
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                Grid.SetRow(avatarLayout, 0);
                Grid.SetColumn(avatarLayout, 0);

                var avatarImage = new CircleImage
                {
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 40,
                    HorizontalOptions = LayoutOptions.Center,
                    MinimumHeightRequest = 40,
                    MinimumWidthRequest = 40,
                    Source = ImageSource.FromFile("avatar_placeholder.png"),
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 40
                };
                avatarLayout.Children.Add(avatarImage);
                contentGrid.Children.Add(avatarLayout);

                var nameLabel = new Label
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center
                };
                nameLabel.SetBinding(Label.TextProperty, new Binding("Label"));
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, 1);
                contentGrid.Children.Add(nameLabel);

                contentLayout.Children.Add(contentGrid);

                // Only the content layout slides; the separator sits outside the SwipeView so it
                // stays put while a row is swiped.
                var swipeView = new SwipeView
                {
                    RightItems = rightItems,
                    Content = contentLayout
                };
                itemLayout.Children.Add(swipeView);

                // A 1.5-unit line in the theme colour divides rows, matching the delete
                // background.
                var separator = new BoxView
                {
                    BackgroundColor = GetThemeColor(),
                    HeightRequest = 1.5,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.End
                };
                itemLayout.Children.Add(separator);

                return itemLayout;
            });
        }

        /// <summary>
        /// Page-level resources win over application resources, so a page can override ThemeColor.
        /// If neither defines the key, the indexer throws, and a value that is not a Color fails
        /// the cast.
        /// </summary>
        private Color GetThemeColor()
        {
            if (Resources != null && Resources.TryGetValue("ThemeColor", out var value))
                return (Color)value;
            return (Color)Application.Current.Resources["ThemeColor"];
        }
    }
}
