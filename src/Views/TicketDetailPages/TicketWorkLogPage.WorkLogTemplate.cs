/*
 * Builds, in code, the list cell for one work-log entry on the ticket work-log page. The cell
 * shows an employee name, a date, a time value and a localized hours caption, all on a white card.
 * The card sits in a swipe view whose right-side actions are Delete and Edit. Each action carries
 * the row's "Id" and is wired to the page's remove and edit-popup handlers. The fill colours come
 * from a "ThemeColor" resource, and the swipe view's enabled state is bound to the item's
 * "CanEditWorkLog" flag.
 */
using LanroTra.Services;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace LanroTra.Views.TicketDetailPages
{
    public partial class TicketWorkLogPage : ContentPage
    {
        /// <summary>
        /// Resolves the theme colour each time it is called. The page's own Resources are checked
        /// first, so a page-level "ThemeColor" overrides the application one.
        /// </summary>
        private Color GetThemeColor()
        {
            if (Resources != null && Resources.TryGetValue("ThemeColor", out var value))
                return (Color)value;
            // Falls back to the application-wide dictionary. The indexer throws if the key is
            // absent there too, and the cast fails if the stored value is not a Color.
            return (Color)Application.Current.Resources["ThemeColor"];
        }

        /// <summary>
        /// Returns a new cell with new controls on every call, so no two rows share a view
        /// instance. Bindings resolve against whatever work-log item becomes the cell's binding
        /// context.
        /// </summary>
        private ViewCell LoadWorkLogTemplate()
        {
            // Delete swipe item
            var deleteImage = new Image
            {
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.Center,
                MinimumHeightRequest = 50,
                Source = "swipebtndelete",
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(deleteImage, 0);

            var deleteLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Delete",
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(deleteLabel, 1);

            // The star row lets the 50-unit icon take the spare height. The auto row sizes to the
            // "Delete" caption below it.
            var deleteGrid = new Grid
            {
                Padding = new Thickness(5),
                BackgroundColor = GetThemeColor(),
                WidthRequest = 100,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            deleteGrid.Children.Add(deleteImage);
            deleteGrid.Children.Add(deleteLabel);

            var deleteItem = new SwipeItemView { Content = deleteGrid };
            // Binds ClassId to the row item's "Id", so the swipe item that raises Invoked carries
            // the identifier of the entry it belongs to.
            deleteItem.SetBinding(Element.ClassIdProperty, "Id");
            deleteItem.Invoked += removeWorkLog_Button_Clicked;

            // Edit swipe item
            var separator = new BoxView
            {
                BackgroundColor = GetThemeColor(),
                HorizontalOptions = LayoutOptions.Fill,
                MinimumWidthRequest = 2,
                VerticalOptions = LayoutOptions.Fill,
                WidthRequest = 2
            };
            // A 2-wide theme-coloured strip in the auto column forms the left edge of the Edit
            // action.
            Grid.SetColumn(separator, 0);

            var editImage = new Image
            {
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.Center,
                MinimumHeightRequest = 50,
                Source = "editicon",
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(editImage, 0);

            var editLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = "Edit",
                TextColor = GetThemeColor(),
                VerticalOptions = LayoutOptions.Center,
                VerticalTextAlignment = TextAlignment.Center
            };
            Grid.SetRow(editLabel, 1);

            var editInnerGrid = new Grid
            {
                Padding = new Thickness(5),
                BackgroundColor = Color.White,
                ColumnSpacing = 0,
                RowSpacing = 0,
                WidthRequest = 100,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };
            // The inner grid takes the star column beside the separator. Its white background and
            // theme-coloured caption invert the colours of the Delete action.
            Grid.SetColumn(editInnerGrid, 1);
            editInnerGrid.Children.Add(editImage);
            editInnerGrid.Children.Add(editLabel);

            // The outer grid's theme-colour background shows only where the white inner grid does
            // not cover it, which is mainly the separator column.
            var editGrid = new Grid
            {
                BackgroundColor = GetThemeColor(),
                ColumnSpacing = 0,
                RowSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            editGrid.Children.Add(separator);
            editGrid.Children.Add(editInnerGrid);

            var editItem = new SwipeItemView { Content = editGrid };
            editItem.SetBinding(Element.ClassIdProperty, "Id");
            editItem.Invoked += editWorklogPopupopen_Button_Clicked;

            // Delete is added before Edit, which fixes their order within the right-side swipe
            // actions.
            var swipeItems = new SwipeItems();
            swipeItems.Add(deleteItem);
            swipeItems.Add(editItem);

            // Work log content
            var employeeLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 13,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.Black
            };
            employeeLabel.SetBinding(Label.TextProperty, "EmployeeName");

            var dateLabel = new Label
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.Black
            };
            dateLabel.SetBinding(Label.TextProperty, "DisplayDate");

            // EndAndExpand on both this label and the hours caption pushes them to the right end
            // of the horizontal row. The date stays at the start.
            var timeLabel = new Label
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                LineBreakMode = LineBreakMode.WordWrap,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.End,
                VerticalTextAlignment = TextAlignment.Center
            };
            timeLabel.SetBinding(Label.TextProperty, "InputTimeUnit");

            // The localization extension is called directly, so the caption is fetched once here
            // as a fixed string rather than through a binding.
            var hoursExtension = new Localization.Localization { Localizationkey = "admin.ticketapp.hours" };
            var hoursLabel = new Label
            {
                FontSize = 12,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = (string)hoursExtension.ProvideValue(null),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.End,
                VerticalTextAlignment = TextAlignment.Center
            };

            var detailsLayout = new StackLayout
            {
                Margin = new Thickness(0, 5, 0, 0),
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Horizontal
            };
            detailsLayout.Children.Add(dateLabel);
            detailsLayout.Children.Add(timeLabel);
            detailsLayout.Children.Add(hoursLabel);

            var infoLayout = new StackLayout { Orientation = StackOrientation.Vertical };
            infoLayout.Children.Add(employeeLabel);
            infoLayout.Children.Add(detailsLayout);

            var rowLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetRow(rowLayout, 0);
            Grid.SetColumn(rowLayout, 0);
            rowLayout.Children.Add(infoLayout);

            // A single star row and star column let the one child fill the whole grid. The SetRow
            // and SetColumn calls place it in cell 0,0.
            var contentGrid = new Grid
            {
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                ColumnDefinitions = { new ColumnDefinition { Width = GridLength.Star } }
            };
            contentGrid.Children.Add(rowLayout);

            var contentLayout = new StackLayout
            {
                Padding = new Thickness(20, 15),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            contentLayout.Children.Add(contentGrid);

            // Only RightItems is set, so the actions appear from the right side and nothing is
            // offered on the left.
            var swipeView = new SwipeView
            {
                RightItems = swipeItems,
                Content = contentLayout
            };
            // When "CanEditWorkLog" is false, the swipe view and its content are disabled, which
            // blocks the Delete and Edit actions for that entry.
            swipeView.SetBinding(VisualElement.IsEnabledProperty, "CanEditWorkLog");

            var bottomLine = new BoxView
            {
                BackgroundColor = GetThemeColor(),
                HeightRequest = 2,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End
            };

            // Zero spacing keeps the 2-high theme-coloured line flush against the bottom of the
            // swipe view, giving each row a divider.
            var cellLayout = new StackLayout { Spacing = 0 };
            cellLayout.Children.Add(swipeView);
            cellLayout.Children.Add(bottomLine);

            // The ViewCell wraps the stacked swipe view and divider as the single row view.
            return new ViewCell { View = cellLayout };
        }
    }
}
