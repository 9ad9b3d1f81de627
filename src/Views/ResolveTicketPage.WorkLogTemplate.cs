/*
 * Builds the view tree for one work-log row in a list. LoadDataTemplate creates every element
 * first, then sets each one up and nests it from the inside out. The employee name sits above a
 * line that holds the date, the time unit and a translated "hours" caption. That stack is placed
 * in a white, bordered frame on a strip of the theme color, and the whole tree is returned as the
 * row's cell. The three data labels are bound by property name, so they take their values from
 * whatever item the cell is bound to.
 */
using Xamarin.Forms;
using LanroTra.CustomStyles;

namespace LanroTra.Views
{
    public partial class ResolveTicketPage : ContentPage
    {
        private sealed partial class WorkLogTemplate
        {
            internal ResolveTicketPage root;

            /// <summary>
            /// Each call creates a new, independent set of views and caches nothing, so every row
            /// gets its own elements; the value returned is the CustomViewCell at the root of the
            /// tree.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var rowDefinition = new RowDefinition();
                var contentColumn = new ColumnDefinition();
                var autoColumn = new ColumnDefinition();
                var employeeLabel = new Label();
                var dateLabel = new Label();
                var timeLabel = new Label();
                var hoursLabel = new Label();
                var rowLayout = new StackLayout();
                var infoLayout = new StackLayout();
                var detailsLayout = new StackLayout();
                var grid = new Grid();
                var customFrame = new CustomFrame();
                var frameLayout = new StackLayout();
                var cellLayout = new StackLayout();
                var customViewCell = new CustomViewCell();
                // Uses the same white as cellLayout's background.
                customViewCell.SelectedItemBackgroundColor = Color.White;
                cellLayout.Padding = new Thickness(0.0);
                cellLayout.BackgroundColor = Color.White;
                cellLayout.HorizontalOptions = LayoutOptions.Fill;
                cellLayout.Orientation = StackOrientation.Vertical;
                cellLayout.VerticalOptions = LayoutOptions.FillAndExpand;
                frameLayout.Margin = new Thickness(0.0);
                // The 2-unit top and bottom padding lets frameLayout's theme-colored background
                // show as a thin strip above and below each white frame, which visually separates
                // rows.
                frameLayout.Padding = new Thickness(0.0, 2.0);
                // A dynamic resource is looked up by key and followed at runtime, so the strip
                // changes color if "ThemeColor" is replaced; this differs from the hours caption,
                // which is fixed when the row is built.
                frameLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "ThemeColor");
                frameLayout.HorizontalOptions = LayoutOptions.Fill;
                frameLayout.VerticalOptions = LayoutOptions.Fill;
                customFrame.BackgroundColor = Color.White;
                customFrame.BorderColor = Color.LightGray;
                customFrame.HasShadow = false;
                customFrame.HorizontalOptions = LayoutOptions.FillAndExpand;
                customFrame.VerticalOptions = LayoutOptions.StartAndExpand;
                grid.ColumnSpacing = 0.0;
                grid.RowSpacing = 0.0;
                rowDefinition.Height = new GridLength(1, GridUnitType.Star);
                grid.RowDefinitions.Add(rowDefinition);
                // Column 0 takes the width that is left after the Auto column is sized to whatever
                // is placed in column 1.
                contentColumn.Width = new GridLength(1, GridUnitType.Star);
                grid.ColumnDefinitions.Add(contentColumn);
                autoColumn.Width = GridLength.Auto;
                grid.ColumnDefinitions.Add(autoColumn);
                Grid.SetRow(rowLayout, 0);
                Grid.SetColumn(rowLayout, 0);
                rowLayout.Orientation = StackOrientation.Horizontal;
                infoLayout.Orientation = StackOrientation.Vertical;
                employeeLabel.FontAttributes = FontAttributes.Bold;
                employeeLabel.FontSize = 13;
                employeeLabel.HorizontalOptions = LayoutOptions.Start;
                // String binding paths are resolved against the cell's binding context at runtime,
                // so a misspelled name gives no build error and just leaves the label without
                // text.
                employeeLabel.SetBinding(Label.TextProperty, "EmployeeName");
                employeeLabel.TextColor = Color.Black;
                infoLayout.Children.Add(employeeLabel);
                detailsLayout.Margin = new Thickness(0.0, 5.0, 0.0, 0.0);
                detailsLayout.HorizontalOptions = LayoutOptions.Fill;
                detailsLayout.Orientation = StackOrientation.Horizontal;
                dateLabel.FontSize = 12;
                dateLabel.HorizontalOptions = LayoutOptions.Start;
                dateLabel.SetBinding(Label.TextProperty, "DisplayDate");
                dateLabel.TextColor = Color.Black;
                detailsLayout.Children.Add(dateLabel);
                timeLabel.FontSize = 12;
                // Both this label and hoursLabel expand, so the width left over after dateLabel is
                // shared between them and each is pushed toward the end of its share.
                timeLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
                // Wrapping keeps a long time-unit text on several lines inside its share instead
                // of crowding the hours caption.
                timeLabel.LineBreakMode = LineBreakMode.WordWrap;
                timeLabel.SetBinding(Label.TextProperty, "InputTimeUnit");
                timeLabel.TextColor = Color.Black;
                timeLabel.VerticalOptions = LayoutOptions.End;
                timeLabel.VerticalTextAlignment = TextAlignment.Center;
                detailsLayout.Children.Add(timeLabel);
                hoursLabel.FontSize = 12;
                hoursLabel.HorizontalOptions = LayoutOptions.EndAndExpand;
                hoursLabel.HorizontalTextAlignment = TextAlignment.Center;
                // Translate calls the markup extension directly with a null service provider, so the
                // text is read once when the row is built and won't change if the language changes
                // later.
                hoursLabel.Text = Translate("admin.ticketapp.hours");
                hoursLabel.TextColor = Color.Black;
                hoursLabel.VerticalOptions = LayoutOptions.End;
                hoursLabel.VerticalTextAlignment = TextAlignment.Center;
                detailsLayout.Children.Add(hoursLabel);
                // Nesting runs from the inside out: detailsLayout into infoLayout, then rowLayout,
                // grid, frame, frameLayout and cellLayout, which becomes the cell's View.
                infoLayout.Children.Add(detailsLayout);
                rowLayout.Children.Add(infoLayout);
                grid.Children.Add(rowLayout);
                customFrame.Content = grid;
                frameLayout.Children.Add(customFrame);
                cellLayout.Children.Add(frameLayout);
                customViewCell.View = cellLayout;
                return customViewCell;
            }
        }
    }
}
