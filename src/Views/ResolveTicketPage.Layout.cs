/*
 * Builds the ticket-resolve page in code. A framed header holds a solution editor, a make-public
 * checkbox with a tappable label and an extra-comment editor. A framed footer holds date, time and
 * description inputs for a new work-log entry. Both frames become the Header and Footer of a
 * work-log list view, so they scroll with its items, above a fixed 60-unit row for the resolve
 * button. The static helpers below build the shared styled pieces, and each helper sets the Grid
 * row of the piece it returns.
 */
using LanroTra.CustomStyles;
using Xamarin.Forms;

namespace LanroTra.Views
{
    public partial class ResolveTicketPage : ContentPage
    {
        private CustomEditor resolveSolutionEditor;
        private XLabs.Forms.Controls.CheckBox resolvemakePublicCheckbox;
        private StackLayout extracommentaretitle;
        private CustomEditor extraCommentEditor;
        private Grid extracommentarea;
        private DatePickerCtrl resolveDateInput;
        /// <summary>
        /// The time editor reports its changes through ResolveTimeInput_TextChanged, and the hidden
        /// red label below it is the validation message that code can show.
        /// </summary>
        private CustomEditor resolveTimeInput;
        private BoxView resolveworklogbottomline;
        private Label resolveworklogvalidationlabel;
        private CustomEditor resolveDescInput;
        private ListView resolveWorkLogListView;
        private Button resolveticketButton;

        /// <summary>
        /// Builds the views from the inside out, because each parent's Children initializer needs
        /// its child views to exist already.
        /// </summary>
        private void InitializeComponent()
        {
            Title = Translate("admin.ticketapp.resolvetickettitle");
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            // Header: solution, make-public option and extra comment
            resolveSolutionEditor = CreateEditor("admin.ticketapp.resolveoptions", 100d);
            resolveSolutionEditor.TextChanged += resolveSolutionEditor_TextChanged;
            Grid solutionGrid = CreateIconGrid(1, "pencilicon", CreateInputStack(resolveSolutionEditor, CreateBottomLine()));

            resolvemakePublicCheckbox = new XLabs.Forms.Controls.CheckBox
            {
                HorizontalOptions = LayoutOptions.Start,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Start,
                Margin = Device.RuntimePlatform == Device.iOS
                    ? new Thickness(-7.3, 0d, 0d, 0d)
                    : Device.RuntimePlatform == Device.Android
                        ? new Thickness(-5d, -0.5, 0d, 0d)
                        : new Thickness(0d)
            };

            var checkboxFrame = new Frame
            {
                Margin = new Thickness(0d),
                BackgroundColor = Color.White,
                CornerRadius = 3f,
                HasShadow = false,
                HeightRequest = 22d,
                HorizontalOptions = LayoutOptions.Fill,
                MinimumHeightRequest = 22d,
                MinimumWidthRequest = 22d,
                VerticalOptions = LayoutOptions.Fill,
                WidthRequest = 22d,
                Padding = Device.RuntimePlatform == Device.iOS ? new Thickness(2d) : new Thickness(0d),
                Content = resolvemakePublicCheckbox
            };

            var checkboxStack = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Children = { checkboxFrame }
            };
            Grid.SetRow(checkboxStack, 0);
            Grid.SetColumn(checkboxStack, 0);

            var makePublicLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                Text = Translate("admin.ticketapp.comment.makepublic"),
                VerticalOptions = LayoutOptions.Center
            };
            var makePublicTap = new TapGestureRecognizer();
            makePublicTap.Tapped += Makepubliccheckbox_label_tap;
            makePublicLabel.GestureRecognizers.Add(makePublicTap);
            Grid.SetRow(makePublicLabel, 0);
            Grid.SetColumn(makePublicLabel, 1);

            var makePublicGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Center,
                RowDefinitions = { new RowDefinition { Height = 40d } },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = 40d },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                Children = { checkboxStack, makePublicLabel }
            };
            Grid makePublicRow = CreateIconGrid(2, "makepublicicon", makePublicGrid);

            extracommentaretitle = CreateTitle(3, "admin.ticketapp.resolveoptions");

            extraCommentEditor = CreateEditor("admin.ticketapp.extracomment", 100d);
            extracommentarea = CreateIconGrid(4, "pencilicon", CreateInputStack(extraCommentEditor, CreateBottomLine()));

            var headerGrid = new Grid
            {
                ColumnSpacing = 0d,
                RowSpacing = 0d,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                Children =
                {
                    CreateTitle(0, "admin.ticketapp.solution"),
                    solutionGrid,
                    makePublicRow,
                    extracommentaretitle,
                    extracommentarea
                }
            };

            var header = new StackLayout
            {
                Padding = new Thickness(0d),
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 0d,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new Frame
                    {
                        Padding = new Thickness(10d),
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        Content = headerGrid
                    }
                }
            };

            // Footer: new work-log entry
            resolveDateInput = new DatePickerCtrl
            {
                BackgroundColor = Color.White,
                FontSize = 14d,
                Format = "dd-MM-yyyy",
                HeightRequest = 40d,
                TextColor = Color.Black
            };
            resolveDateInput.SetValue(DatePickerCtrl.BorderColorProperty, Color.Transparent);
            resolveDateInput.SetValue(DatePickerCtrl.BorderWidthProperty, 0);
            resolveDateInput.SetValue(DatePickerCtrl.CornerRadiusProperty, 5d);
            resolveDateInput.SetValue(DatePickerCtrl.IsCurvedCornersEnabledProperty, true);
            Grid dateGrid = CreateIconGrid(2, "dateicon", CreateInputStack(resolveDateInput, CreateBottomLine()));

            var workLogTitleGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                Children =
                {
                    CreateTitle(0, "admin.ticketapp.worklog"),
                    dateGrid
                }
            };

            var workLogTitleStack = new StackLayout
            {
                Margin = new Thickness(0d, 5d),
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Vertical,
                Children = { workLogTitleGrid }
            };
            Grid.SetRow(workLogTitleStack, 0);

            resolveTimeInput = CreateEditor("admin.ticketapp.worklog.inputtime.placeholder", 40d);
            resolveTimeInput.TextChanged += ResolveTimeInput_TextChanged;
            resolveworklogbottomline = CreateBottomLine();
            resolveworklogvalidationlabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                IsVisible = false,
                Text = Translate("admin.ticketapp.invalid.worklog"),
                TextColor = Color.Red
            };
            Grid timeGrid = CreateIconGrid(1, "timeicon",
                CreateInputStack(resolveTimeInput, resolveworklogbottomline, resolveworklogvalidationlabel));

            resolveDescInput = CreateEditor("admin.ticketapp.worklog.description.placeholder", 100d);
            Grid descriptionGrid = CreateIconGrid(2, "pencilicon", CreateInputStack(resolveDescInput, CreateBottomLine()));

            var footerGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                Children = { workLogTitleStack, timeGrid, descriptionGrid }
            };

            var footer = new StackLayout
            {
                Padding = new Thickness(0d),
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 0d,
                VerticalOptions = LayoutOptions.Center,
                Children =
                {
                    new Frame
                    {
                        Padding = new Thickness(10d),
                        HasShadow = false,
                        HorizontalOptions = LayoutOptions.Center,
                        VerticalOptions = LayoutOptions.Center,
                        Content = footerGrid
                    }
                }
            };

            // Work-log list
            resolveWorkLogListView = new ListView(ListViewCachingStrategy.RecycleElement)
            {
                BackgroundColor = Color.White,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                Header = header,
                ItemTemplate = new DataTemplate(new WorkLogTemplate { root = this }.LoadDataTemplate),
                Footer = footer
            };
            Grid.SetRow(resolveWorkLogListView, 1);

            var listStack = new StackLayout { Children = { resolveWorkLogListView } };
            Grid.SetRow(listStack, 0);

            // Resolve button
            resolveticketButton = new Button
            {
                Padding = new Thickness(10d),
                BackgroundColor = Color.White,
                BorderColor = ThemeColor,
                BorderWidth = 3d,
                CornerRadius = 3,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Fill,
                Text = Translate("admin.ticketapp.resolvewithoptions"),
                TextColor = ThemeColor,
                VerticalOptions = LayoutOptions.Center
            };
            resolveticketButton.Clicked += resolveticket_Button_Clicked;
            Grid.SetRow(resolveticketButton, 0);

            var buttonGrid = new Grid
            {
                Padding = new Thickness(10d),
                VerticalOptions = LayoutOptions.CenterAndExpand,
                RowDefinitions = { new RowDefinition { Height = GridLength.Star } },
                Children = { resolveticketButton }
            };

            var buttonStack = new StackLayout
            {
                BackgroundColor = Color.White,
                Children = { buttonGrid }
            };
            Grid.SetRow(buttonStack, 1);

            Content = new Grid
            {
                RowSpacing = 0d,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = 60d }
                },
                Children = { listStack, buttonStack }
            };
        }

        /// <summary>
        /// Expression-bodied, so the application resource is looked up again on every access rather
        /// than cached once.
        /// </summary>
        private static Color ThemeColor => (Color)Application.Current.Resources["ThemeColor"];

        private static string Translate(string key)
        {
            // Uses the localization markup extension directly with a null service provider, so
            // text can be looked up outside XAML.
            var extension = new global::LanroTra.Localization.Localization { Localizationkey = key };
            return (string)extension.ProvideValue(null);
        }

        private static StackLayout CreateTitle(int row, string key)
        {
            var title = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18d,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Translate(key),
                TextColor = ThemeColor,
                VerticalTextAlignment = TextAlignment.Center
            };

            var inner = new StackLayout
            {
                Padding = new Thickness(5d),
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
                Spacing = 3d,
                VerticalOptions = LayoutOptions.Center,
                Children = { title }
            };

            var outer = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Vertical,
                Children = { inner }
            };
            // Sets the row here so callers only add the result to a parent Grid, for example row 3
            // for extracommentaretitle in headerGrid.
            Grid.SetRow(outer, row);
            return outer;
        }

        private static Grid CreateIconGrid(int row, string icon, View content)
        {
            var image = new Image
            {
                Margin = new Thickness(0d, 15d),
                HeightRequest = 35d,
                HorizontalOptions = LayoutOptions.Center,
                Source = icon,
                VerticalOptions = LayoutOptions.Start,
                WidthRequest = 35d
            };
            Grid.SetRow(image, 0);
            Grid.SetColumn(image, 0);

            // Places the content in column 1 beside the icon in column 0, while the row argument
            // positions the whole returned grid in its parent.
            Grid.SetRow(content, 0);
            Grid.SetColumn(content, 1);

            var grid = new Grid
            {
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                Children = { image, content }
            };
            Grid.SetRow(grid, row);
            return grid;
        }

        /// <summary>
        /// Children stack top to bottom in argument order, so a validation label passed last
        /// appears under the bottom line.
        /// </summary>
        private static StackLayout CreateInputStack(params View[] children)
        {
            var stack = new StackLayout
            {
                Padding = new Thickness(5d),
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center
            };
            foreach (View child in children)
                stack.Children.Add(child);
            return stack;
        }

        private static CustomEditor CreateEditor(string placeholderKey, double height)
        {
            var editor = new CustomEditor
            {
                BackgroundColor = Color.White,
                FontSize = 14d,
                HeightRequest = height,
                Placeholder = Translate(placeholderKey),
                PlaceholderColor = Color.LightGray,
                TextColor = Color.Black
            };
            // Clears the border and rounds the corners so only the themed bottom line beneath the
            // editor marks the field.
            editor.SetValue(CustomEditor.BorderColorProperty, Color.Transparent);
            editor.SetValue(CustomEditor.BorderWidthProperty, 0);
            editor.SetValue(CustomEditor.CornerRadiusProperty, 5d);
            editor.SetValue(CustomEditor.IsCurvedCornersEnabledProperty, true);
            return editor;
        }

        private static BoxView CreateBottomLine()
        {
            // A 1.5-high themed strip filling the width, drawn under each input as its underline.
            return new BoxView
            {
                BackgroundColor = ThemeColor,
                HeightRequest = 1.5,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End
            };
        }
    }
}
