using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LanroTra.CustomStyles;

namespace LanroTra.Views
{
    public partial class ResolveTicketPage : ContentPage
    {
        private sealed partial class WorkLogTemplate
        {
            internal ResolveTicketPage root;

            /// <summary>
            /// Builds one list row: a cell wrapping a white frame that shows the employee name, the
            /// ticket date, the time taken and a localized "hours" label. A new tree is returned on
            /// each call, so rows never share views.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var rowDefinition = new RowDefinition();
                var columnDefinition = new ColumnDefinition();
                var columnDefinition2 = new ColumnDefinition();
                var label = new Label();
                var label2 = new Label();
                var label3 = new Label();
                // Created up front and used only once, below, to look up the "hours" text.
                var localization = new Localization.Localization();
                var label4 = new Label();
                var stackLayout = new StackLayout();
                var stackLayout2 = new StackLayout();
                var stackLayout3 = new StackLayout();
                var grid = new Grid();
                var customFrame = new CustomFrame();
                var stackLayout4 = new StackLayout();
                var stackLayout5 = new StackLayout();
                var customViewCell = new CustomViewCell();
                customViewCell.SelectedItemBackgroundColor = Color.White;
                stackLayout5.Padding = new Thickness(0.0);
                stackLayout5.BackgroundColor = Color.White;
                stackLayout5.HorizontalOptions = LayoutOptions.Fill;
                stackLayout5.Orientation = StackOrientation.Vertical;
                stackLayout5.VerticalOptions = LayoutOptions.FillAndExpand;
                stackLayout4.Margin = new Thickness(0.0);
                // The 2-unit top and bottom padding lets the theme colour show as a thin gap
                // between stacked cards.
                stackLayout4.Padding = new Thickness(0.0, 2.0);
                // Bound as a dynamic resource, so the strip around the card follows the app's
                // "ThemeColor" value if it changes at runtime.
                stackLayout4.SetDynamicResource(VisualElement.BackgroundColorProperty, "ThemeColor");
                stackLayout4.HorizontalOptions = LayoutOptions.Fill;
                stackLayout4.VerticalOptions = LayoutOptions.Fill;
                customFrame.BackgroundColor = Color.White;
                customFrame.BorderColor = Color.LightGray;
                customFrame.HasShadow = false;
                customFrame.HorizontalOptions = LayoutOptions.FillAndExpand;
                customFrame.VerticalOptions = LayoutOptions.StartAndExpand;
                grid.ColumnSpacing = 0.0;
                grid.RowSpacing = 0.0;
                rowDefinition.Height = new GridLength(1, GridUnitType.Star);
                grid.RowDefinitions.Add(rowDefinition);
                columnDefinition.Width = new GridLength(1, GridUnitType.Star);
                grid.ColumnDefinitions.Add(columnDefinition);
                // The second column is Auto, so the first (star) column takes all remaining width;
                // nothing is placed in the second column here.
                columnDefinition2.Width = GridLength.Auto;
                grid.ColumnDefinitions.Add(columnDefinition2);
                Grid.SetRow(stackLayout, 0);
                Grid.SetColumn(stackLayout, 0);
                stackLayout.Orientation = StackOrientation.Horizontal;
                stackLayout2.Orientation = StackOrientation.Vertical;
                label.FontAttributes = FontAttributes.Bold;
                label.FontSize = 13;
                label.HorizontalOptions = LayoutOptions.Start;
                // Bound by name to the row's item; a misspelt or missing property leaves the label
                // empty and throws no error.
                label.SetBinding(Label.TextProperty, "EmployeeName");
                label.TextColor = Color.Black;
                stackLayout2.Children.Add(label);
                stackLayout3.Margin = new Thickness(0.0, 5.0, 0.0, 0.0);
                stackLayout3.HorizontalOptions = LayoutOptions.Fill;
                stackLayout3.Orientation = StackOrientation.Horizontal;
                label2.FontSize = 12;
                label2.HorizontalOptions = LayoutOptions.Start;
                label2.SetBinding(Label.TextProperty, "DisplayDate");
                label2.TextColor = Color.Black;
                stackLayout3.Children.Add(label2);
                label3.FontSize = 12;
                // EndAndExpand on both this label and the "hours" label pushes them to the right,
                // leaving the date on the left.
                label3.HorizontalOptions = LayoutOptions.EndAndExpand;
                label3.LineBreakMode = LineBreakMode.WordWrap;
                label3.SetBinding(Label.TextProperty, "InputTimeUnit");
                label3.TextColor = Color.Black;
                label3.VerticalOptions = LayoutOptions.End;
                label3.VerticalTextAlignment = TextAlignment.Center;
                stackLayout3.Children.Add(label3);
                label4.FontSize = 12;
                label4.HorizontalOptions = LayoutOptions.EndAndExpand;
                label4.HorizontalTextAlignment = TextAlignment.Center;
                localization.Localizationkey = "admin.ticketapp.hours";
                // The markup extension is called directly with a null service provider, so the
                // text is read once when the row is built and won't change if the language changes
                // later.
                label4.Text = (string)((IMarkupExtension)localization).ProvideValue(null);
                label4.TextColor = Color.Black;
                label4.VerticalOptions = LayoutOptions.End;
                label4.VerticalTextAlignment = TextAlignment.Center;
                stackLayout3.Children.Add(label4);
                stackLayout2.Children.Add(stackLayout3);
                stackLayout.Children.Add(stackLayout2);
                grid.Children.Add(stackLayout);
                customFrame.Content = grid;
                stackLayout4.Children.Add(customFrame);
                stackLayout5.Children.Add(stackLayout4);
                // Only this outer stack is the cell's view; the frame and grid sit inside it.
                customViewCell.View = stackLayout5;
                return customViewCell;
            }
        }
    }
}
