/*
 * Builds, in code, the row view for each dependent order ticket in a list. Each row is a bordered
 * card. Its upper part shows the bound ticket's subject, number, company, contact, status and
 * assignee. Its lower part holds a nested list of that ticket's order line items under a
 * translated two-column header. LoadDataTemplate builds the whole view tree from the innermost
 * views outward and returns the cell. It gets theme colors and the converter from FindResource,
 * which checks the page root's resources before the application's, and gets header texts from
 * Translate. Each row of the nested list is produced by OrderLineItemTemplate's loader.
 */
namespace LanroTra.Views.TicketDetailPages
{
    using System;
    using Xamarin.Forms;
    using LanroTra.CustomStyles;

    public partial class TicketDependPage
    {
        private sealed partial class DependencyOrderTemplate
        {
            /// <summary>
            /// Creates a new cell on every call, so each row gets its own view tree. All bindings
            /// are by property name and resolve against whatever item becomes the cell's binding
            /// context.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new CustomViewCell();
                var frame = new Frame();
                var contentGrid = new Grid();
                var ticketGrid = new Grid();
                var titleStack = new StackLayout();
                var detailStack = new StackLayout();
                var lineItemsGrid = new Grid();
                var lineItemsList = new ListView();
                var headerGrid = new Grid();
                var nameHeaderStack = new StackLayout();
                var quantityHeaderStack = new StackLayout();
                var itemTemplate = new DataTemplate();

                // Keeps a selected row's background white, the same as the frame, so selection
                // does not change the card's look.
                cell.SelectedItemBackgroundColor = Color.White;

                frame.Margin = new Thickness(20D, 10D);
                frame.BackgroundColor = Color.White;
                frame.BorderColor = Color.LightGray;
                frame.HasShadow = false;
                frame.HorizontalOptions = LayoutOptions.Fill;
                frame.VerticalOptions = LayoutOptions.Center;

                // Two auto-height rows: row 0 holds the ticket summary and row 1 the line items
                // area, so each row sizes to its content.
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                // The attached row value is stored now and read when contentGrid lays out its
                // children. The three rows below hold the title line, the company and the detail
                // line.
                Grid.SetRow(ticketGrid, 0);
                ticketGrid.HorizontalOptions = LayoutOptions.Fill;
                ticketGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                ticketGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                ticketGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                Grid.SetRow(titleStack, 0);
                titleStack.Orientation = StackOrientation.Horizontal;

                var subjectLabel = new Label();
                subjectLabel.SetBinding(Label.TextProperty, "Subject");
                // The cast to Color requires the resource found under this key to be a Color.
                subjectLabel.TextColor = (Color)FindResource("ThemeColor");
                titleStack.Children.Add(subjectLabel);

                var separatorLabel = new Label();
                // A literal separator between subject and number; it is not bound.
                separatorLabel.Text = " | ";
                separatorLabel.TextColor = (Color)FindResource("ThemeColor");
                titleStack.Children.Add(separatorLabel);

                var numberLabel = new Label();
                numberLabel.SetBinding(Label.TextProperty, "UniqueNumber");
                numberLabel.TextColor = (Color)FindResource("ThemeColor");
                titleStack.Children.Add(numberLabel);

                ticketGrid.Children.Add(titleStack);

                var companyLabel = new Label();
                Grid.SetRow(companyLabel, 1);
                companyLabel.SetBinding(Label.TextProperty, "SearchCompanyName");
                companyLabel.TextColor = Color.Gray;
                ticketGrid.Children.Add(companyLabel);

                Grid.SetRow(detailStack, 2);
                detailStack.Orientation = StackOrientation.Horizontal;
                detailStack.VerticalOptions = LayoutOptions.Center;

                // Contact, status and assignee sit side by side in one horizontal stack in row 2,
                // with no separator text between them.
                var contactLabel = new Label();
                contactLabel.SetBinding(Label.TextProperty, "ContactName");
                contactLabel.TextColor = Color.LightGray;
                detailStack.Children.Add(contactLabel);

                var statusLabel = new Label();
                statusLabel.SetBinding(Label.TextProperty, "WorkFlowStatus");
                statusLabel.TextColor = Color.LightGray;
                detailStack.Children.Add(statusLabel);

                var assigneeLabel = new Label();
                assigneeLabel.SetBinding(Label.TextProperty, "AssigneeName");
                assigneeLabel.TextColor = Color.LightGray;
                detailStack.Children.Add(assigneeLabel);

                ticketGrid.Children.Add(detailStack);
                contentGrid.Children.Add(ticketGrid);

                Grid.SetRow(lineItemsGrid, 1);
                // The fixed height request gives the nested list an area of 150 units whatever the
                // item count, with 100 as the minimum request.
                lineItemsGrid.HeightRequest = 150D;
                lineItemsGrid.HorizontalOptions = LayoutOptions.Fill;
                // Visibility is bound to the count of OrderLineItems, passed through the converter
                // taken from resources. The whole line items area, header included, therefore
                // follows that count.
                lineItemsGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("OrderLineItems.Count", converter: (IValueConverter)FindResource("CollectionToBooleanConverter")));
                lineItemsGrid.MinimumHeightRequest = 100D;

                lineItemsList.BackgroundColor = Color.White;
                // The items source is the same OrderLineItems collection whose count drives the
                // grid's visibility above.
                lineItemsList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, "OrderLineItems");
                lineItemsList.SeparatorVisibility = SeparatorVisibility.None;
                lineItemsList.VerticalOptions = LayoutOptions.Center;

                // The star column gives the name header all remaining width; the quantity column
                // takes only the width its label needs.
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                Grid.SetColumn(nameHeaderStack, 0);
                nameHeaderStack.HorizontalOptions = LayoutOptions.Fill;
                nameHeaderStack.Orientation = StackOrientation.Horizontal;
                nameHeaderStack.VerticalOptions = LayoutOptions.Center;

                var nameHeaderLabel = new Label();
                nameHeaderLabel.FontAttributes = FontAttributes.Bold;
                nameHeaderLabel.FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label));
                nameHeaderLabel.HorizontalOptions = LayoutOptions.Center;
                nameHeaderLabel.Text = Translate("admin.ticketapp.orderdelineitemsname");
                // A fixed RGBA color; the quantity header below uses the same value so both
                // headers match.
                nameHeaderLabel.TextColor = new Color(0.2980392277240753D, 0.32156863808631897D, 0.3921568691730499D, 1D);
                nameHeaderStack.Children.Add(nameHeaderLabel);
                headerGrid.Children.Add(nameHeaderStack);

                Grid.SetColumn(quantityHeaderStack, 1);
                quantityHeaderStack.HorizontalOptions = LayoutOptions.Fill;
                quantityHeaderStack.Orientation = StackOrientation.Horizontal;
                quantityHeaderStack.VerticalOptions = LayoutOptions.Center;

                var quantityHeaderLabel = new Label();
                quantityHeaderLabel.FontAttributes = FontAttributes.Bold;
                quantityHeaderLabel.FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label));
                quantityHeaderLabel.HorizontalOptions = LayoutOptions.Center;
                quantityHeaderLabel.Text = Translate("admin.ticketapp.orderdelineitemsbuyquantity");
                quantityHeaderLabel.TextColor = new Color(0.2980392277240753D, 0.32156863808631897D, 0.3921568691730499D, 1D);
                quantityHeaderStack.Children.Add(quantityHeaderLabel);
                headerGrid.Children.Add(quantityHeaderStack);

                // The header grid becomes the list's Header, so it sits inside the list above the
                // bound rows and is hidden along with it.
                lineItemsList.Header = headerGrid;

                // The DataTemplate's loader is set, through the internal IDataTemplate interface,
                // to the loader method of a new OrderLineItemTemplate. Each line item row is
                // therefore built by that method.
                var itemTemplateLoader = new OrderLineItemTemplate();
                ((Xamarin.Forms.Internals.IDataTemplate)itemTemplate).LoadTemplate = new Func<object>(itemTemplateLoader.LoadDataTemplate);
                lineItemsList.ItemTemplate = itemTemplate;

                lineItemsGrid.Children.Add(lineItemsList);
                contentGrid.Children.Add(lineItemsGrid);

                // Views are nested from the inside out: the grid goes into the frame and the frame
                // into the cell, which the list uses as the row.
                frame.Content = contentGrid;
                cell.View = frame;
                return cell;
            }

            /// <summary>
            /// Looks the key up in the page root's resources first, when root and its dictionary
            /// exist, and otherwise in the application's resources. If neither holds the key, value
            /// keeps its default and null is returned.
            /// </summary>
            private object FindResource(string key)
            {
                object value;
                if (root != null && root.Resources != null && root.Resources.TryGetValue(key, out value))
                    return value;
                Application.Current.Resources.TryGetValue(key, out value);
                return value;
            }

            /// <summary>
            /// Resolves a localization key by creating a Localization object, setting its key and
            /// calling ProvideValue with a null service provider. A new object is created on each
            /// call, and the result is cast to string.
            /// </summary>
            private static string Translate(string key)
            {
                var localization = new Localization.Localization();
                localization.Localizationkey = key;
                return (string)localization.ProvideValue(null);
            }
        }
    }
}
