/*
 * Builds the add-ticket page entirely in code: a scrolling form of nine auto-height rows above a
 * fixed 60-unit button bar. InitializeComponent creates each control, keeps the ones the page uses
 * later in fields, and wires their change, selection and click events. FieldRow pairs an icon with
 * an input and its theme-colored underline, and NewPicker and NewEditor give every input the same
 * white, borderless, rounded look. Translate supplies every visible string from a localization
 * key.
 */
using LanroTra.CustomStyles;
using Xamarin.Forms;

namespace LanroTra.Views
{
    public partial class AddTicketPage : ContentPage
    {
        /// <summary>
        /// Row 2 holds the hidden company suggestion list, so it sits directly under the company
        /// entry. The row indexes passed to FieldRow must stay unique and below nine.
        /// </summary>
        private void InitializeComponent()
        {
            Title = Translate("admin.ticketapp.addtickettitle");
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);
            NavigationPage.SetHasBackButton(this, true);
            Style = (Style)Application.Current.Resources["ContentPageStyle"];

            Color themeColor = (Color)Application.Current.Resources["ThemeColor"];

            //=== Form rows ===
            var formGrid = new Grid();
            for (int i = 0; i < 9; i++)
            {
                formGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            //=== Header ===
            var headerLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Translate("admin.ticketapp.addticket"),
                TextColor = themeColor,
                VerticalTextAlignment = TextAlignment.Center
            };
            var headerInner = new StackLayout
            {
                Padding = new Thickness(5),
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
                Spacing = 3,
                VerticalOptions = LayoutOptions.Center
            };
            headerInner.Children.Add(headerLabel);
            var headerOuter = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Vertical
            };
            headerOuter.Children.Add(headerInner);
            Grid.SetRow(headerOuter, 0);
            formGrid.Children.Add(headerOuter);

            //=== Company ===
            ctcompany = new CustomEntry
            {
                BackgroundColor = Color.White,
                FontSize = 14,
                HeightRequest = 40,
                HorizontalTextAlignment = TextAlignment.Start,
                Placeholder = Translate("admin.ticketapp.company"),
                TextColor = Color.Black
            };
            ctcompany.SetValue(CustomEntry.BorderColorProperty, Color.Transparent);
            ctcompany.SetValue(CustomEntry.BorderWidthProperty, 0);
            ctcompany.SetValue(CustomEntry.CornerRadiusProperty, 5d);
            ctcompany.SetValue(CustomEntry.IsCurvedCornersEnabledProperty, true);
            ctcompany.TextChanged += ctcompany_TextChanged;
            ctcompanyBottomLine = BottomLine(themeColor);
            formGrid.Children.Add(FieldRow(1, "companyicon", ctcompany, ctcompanyBottomLine));

            ctcompanyListView = new ListView
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                IsVisible = false,
                MinimumHeightRequest = 140,
                RowHeight = 30,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.StartAndExpand,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never
            };
            // Each suggestion row shows the company's label rather than the row object's type name.
            var companyRow = new DataTemplate(typeof(TextCell));
            companyRow.SetBinding(TextCell.TextProperty, "label");
            ctcompanyListView.ItemTemplate = companyRow;
            ctcompanyListView.ItemSelected += CtcompanyListView_ItemSelected;
            Grid.SetRow(ctcompanyListView, 2);
            formGrid.Children.Add(ctcompanyListView);

            //=== Contact ===
            ctcontact = NewPicker();
            ctcontactBottomLine = BottomLine(themeColor);
            formGrid.Children.Add(FieldRow(3, "usericon", ctcontact, ctcontactBottomLine));

            //=== InternalCompany ===
            ctinternalcompany = NewPicker();
            ctinternalcompanyBottomLine = BottomLine(themeColor);
            formGrid.Children.Add(FieldRow(4, "internalcompanyicon", ctinternalcompany, ctinternalcompanyBottomLine));

            //=== Address ===
            ctaddress = NewPicker();
            ctaddressBottomLine = BottomLine(themeColor);
            formGrid.Children.Add(FieldRow(5, "streeticon", ctaddress, ctaddressBottomLine));

            //=== Subject ===
            ctsubject = NewEditor(Translate("admin.ticketapp.subject"));
            ctsubjectBottomLine = BottomLine(themeColor);
            formGrid.Children.Add(FieldRow(6, "subjecticon", ctsubject, ctsubjectBottomLine));

            //=== Internal description ===
            ctinternalDescription = NewEditor(Translate("admin.ticketapp.description.internal"));
            ctinternalDescriptionBottomLine = BottomLine(themeColor);
            formGrid.Children.Add(FieldRow(7, "internaldescriptionicon", ctinternalDescription, ctinternalDescriptionBottomLine));

            //=== External description ===
            ctexternalDescription = NewEditor(Translate("admin.ticketapp.description.external"));
            ctexternalDescriptionBottomLine = BottomLine(themeColor);
            formGrid.Children.Add(FieldRow(8, "externaldescriptionicon", ctexternalDescription, ctexternalDescriptionBottomLine));

            var formStack = new StackLayout();
            formStack.Children.Add(formGrid);

            var scrollView = new ScrollView
            {
                Padding = new Thickness(10, 5, 10, 10),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = formStack
            };
            Grid.SetRow(scrollView, 0);

            //=== Create button ===
            AddTicketBTN = new Button
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.LightGray,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                Text = Translate("admin.ticketapp.create"),
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            AddTicketBTN.Clicked += addTicket_Button_Clicked;
            Grid.SetRow(AddTicketBTN, 0);

            var buttonGrid = new Grid { VerticalOptions = LayoutOptions.CenterAndExpand };
            buttonGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            buttonGrid.Children.Add(AddTicketBTN);

            var buttonStack = new StackLayout { BackgroundColor = Color.White };
            buttonStack.Children.Add(buttonGrid);
            Grid.SetRow(buttonStack, 1);

            var rootGrid = new Grid { BackgroundColor = Color.White };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            rootGrid.Children.Add(scrollView);
            rootGrid.Children.Add(buttonStack);

            Content = rootGrid;
        }

        static string Translate(string key)
        {
            // Uses the localization markup extension directly, passing no service provider, and
            // casts its result to a string.
            var extension = new LanroTra.Localization.Localization { Localizationkey = key };
            return (string)extension.ProvideValue(null);
        }

        static BoxView BottomLine(Color color)
        {
            return new BoxView
            {
                BackgroundColor = color,
                HeightRequest = 1.5,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End
            };
        }

        /// <summary>
        /// Sets the returned grid's row itself, so callers only add it to the form grid. The icon
        /// takes an auto-width column and the input stack fills the rest.
        /// </summary>
        static Grid FieldRow(int row, string icon, View input, BoxView bottomLine)
        {
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            Grid.SetRow(grid, row);

            var image = new Image
            {
                HeightRequest = 35,
                WidthRequest = 35,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Source = icon
            };
            Grid.SetRow(image, 0);
            Grid.SetColumn(image, 0);
            grid.Children.Add(image);

            var stack = new StackLayout
            {
                Padding = new Thickness(5),
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center
            };
            // Adding the input before the line keeps the underline beneath it in the vertical
            // stack.
            stack.Children.Add(input);
            stack.Children.Add(bottomLine);
            Grid.SetRow(stack, 0);
            Grid.SetColumn(stack, 1);
            grid.Children.Add(stack);

            return grid;
        }

        static CustomPicker NewPicker()
        {
            var picker = new CustomPicker
            {
                BackgroundColor = Color.White,
                FontSize = 14,
                HeightRequest = 40,
                ItemDisplayBinding = new Binding("Text"),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // Transparent, zero-width borders with curved corners match the company entry's
            // styling.
            picker.SetValue(CustomPicker.BorderColorProperty, Color.Transparent);
            picker.SetValue(CustomPicker.BorderWidthProperty, 0);
            picker.SetValue(CustomPicker.CornerRadiusProperty, 5d);
            picker.SetValue(CustomPicker.IsCurvedCornersEnabledProperty, true);
            return picker;
        }

        /// <summary>
        /// Not static, unlike the other helpers, because it subscribes the page instance's
        /// credential_TextChange handler to every editor it creates.
        /// </summary>
        CustomEditor NewEditor(string placeholder)
        {
            var editor = new CustomEditor
            {
                AutoSize = EditorAutoSizeOption.TextChanges,
                BackgroundColor = Color.White,
                FontSize = 14,
                Placeholder = placeholder,
                TextColor = Color.Black
            };
            editor.SetValue(CustomEditor.BorderColorProperty, Color.Transparent);
            editor.SetValue(CustomEditor.BorderWidthProperty, 0);
            editor.SetValue(CustomEditor.CornerRadiusProperty, 5d);
            editor.SetValue(CustomEditor.IsCurvedCornersEnabledProperty, true);
            editor.TextChanged += credential_TextChange;
            return editor;
        }
    }
}
