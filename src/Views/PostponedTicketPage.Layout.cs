/*
 * Builds the postponed-ticket page entirely in code. The layout is a scrolling form with a
 * postponement section (date, time, comment, make-public checkbox) and a work-log section (date,
 * time text, description), above a fixed button bar. The constructor runs InitializeComponent,
 * which assembles the tree from small static factory helpers, keeps the input controls in fields
 * and wires their events. Every visible string comes from Translate, which resolves localization
 * keys.
 */
using LanroTra.ViewModels;
using Xamarin.Forms;


namespace LanroTra.Views
{
    public partial class PostponedTicketPage : ContentPage
    {
        /// <summary>
        /// These fields are assigned only inside InitializeComponent, so they stay null until the
        /// constructor has called it.
        /// </summary>
        private CustomStyles.DatePickerCtrl postponedDate;
        private CustomStyles.TimePickerCtrl postponedTime;
        private CustomStyles.CustomEditor postponedCommentEditor;
        private XLabs.Forms.Controls.CheckBox postponedmakePublicCheckbox;
        private CustomStyles.DatePickerCtrl postponedWorklogDateInput;
        private CustomStyles.CustomEditor postponedTimeInput;
        /// <summary>
        /// It starts hidden and sits below the work-time editor and its underline, in the same
        /// field stack.
        /// </summary>
        private Label postponedworklogvalidationlabel;
        private CustomStyles.CustomEditor worklogDescInput;
        private Button postponedticketbtn;

        public PostponedTicketPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The root grid gives the scroll view a star row and the button bar a fixed 60-unit row,
        /// so the confirm button stays on screen while the form scrolls. In postponeGrid only rows
        /// 0, 2, 3, 4 and 5 receive children, so the Auto-sized row 1 has zero height.
        /// </summary>
        private void InitializeComponent()
        {
            var themeColor = (Color)Application.Current.Resources["ThemeColor"];

            Title = Translate("admin.ticketapp.postponedtickettitle");
            SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, true);

            // Postponement section
            var postponeGrid = new Grid();
            for (int i = 0; i < 6; i++)
            {
                postponeGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            var postponeHeader = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Vertical
            };
            postponeHeader.Children.Add(CreateHeader("admin.ticketapp.postponed", themeColor));
            postponeGrid.Children.Add(postponeHeader, 0, 0);

            postponedDate = CreateDatePicker();
            postponeGrid.Children.Add(
                CreateFieldGrid(CreateIcon("dateicon", false), CreateFieldStack(postponedDate, CreateUnderline(themeColor))), 0, 2);

            postponedTime = new CustomStyles.TimePickerCtrl
            {
                BackgroundColor = Color.White,
                FontSize = 14,
                Format = "HH:mm",
                HeightRequest = 40,
                TextColor = Color.Black
            };
            postponedTime.SetValue(CustomStyles.TimePickerCtrl.BorderColorProperty, Color.Transparent);
            postponedTime.SetValue(CustomStyles.TimePickerCtrl.BorderWidthProperty, 0);
            postponedTime.SetValue(CustomStyles.TimePickerCtrl.CornerRadiusProperty, 5d);
            postponedTime.SetValue(CustomStyles.TimePickerCtrl.IsCurvedCornersEnabledProperty, true);
            postponeGrid.Children.Add(
                CreateFieldGrid(CreateIcon("timeicon", false), CreateFieldStack(postponedTime, CreateUnderline(themeColor))), 0, 3);

            postponedCommentEditor = CreateEditor(100, "admin.ticketapp.postponecomment", Color.LightGray);
            postponedCommentEditor.AutoSize = EditorAutoSizeOption.TextChanges;
            postponedCommentEditor.TextChanged += postponedcomment_TextChanged;
            postponeGrid.Children.Add(
                CreateFieldGrid(CreateIcon("pencilicon", true), CreateFieldStack(postponedCommentEditor, CreateUnderline(themeColor))), 0, 4);

            postponedmakePublicCheckbox = new XLabs.Forms.Controls.CheckBox
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Start,
                Margin = PlatformThickness(new Thickness(-5, -0.5, 0, 0), new Thickness(-7.3, 0, 0, 0))
            };
            postponedmakePublicCheckbox.SetValue(XLabs.Forms.Controls.CheckBox.TextColorProperty, Color.White);

            var checkboxFrame = new Frame
            {
                Margin = 0,
                BackgroundColor = Color.White,
                CornerRadius = 3,
                HasShadow = false,
                HeightRequest = 22,
                WidthRequest = 22,
                MinimumHeightRequest = 22,
                MinimumWidthRequest = 22,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                Padding = PlatformThickness(new Thickness(0), new Thickness(2)),
                Content = postponedmakePublicCheckbox
            };

            var checkboxHolder = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            checkboxHolder.Children.Add(checkboxFrame);

            var makePublicLabel = new Label
            {
                Margin = new Thickness(5, 0, 0, 0),
                FontSize = 16,
                HorizontalOptions = LayoutOptions.Start,
                Text = Translate("admin.ticketapp.postponemakepublic"),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.Center
            };
            var makePublicTap = new TapGestureRecognizer();
            makePublicTap.Tapped += Makepubliccheckbox_label_tap;
            makePublicLabel.GestureRecognizers.Add(makePublicTap);

            var checkboxGrid = new Grid();
            checkboxGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            checkboxGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = 40 });
            checkboxGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            checkboxGrid.Children.Add(checkboxHolder, 0, 0);
            checkboxGrid.Children.Add(makePublicLabel, 1, 0);

            var makePublicStack = new StackLayout
            {
                Margin = new Thickness(0, 5),
                Padding = new Thickness(0, 15),
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Vertical
            };
            makePublicStack.Children.Add(checkboxGrid);
            postponeGrid.Children.Add(CreateFieldGrid(CreateIcon("makepublicicon", true), makePublicStack), 0, 5);

            var postponeFrame = new Frame
            {
                Padding = 10,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Content = postponeGrid
            };

            var postponeSection = new StackLayout
            {
                Padding = 0,
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center
            };
            postponeSection.Children.Add(postponeFrame);

            // Work log section
            var worklogGrid = new Grid();
            for (int i = 0; i < 3; i++)
            {
                worklogGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            var worklogTop = new StackLayout
            {
                Margin = new Thickness(0, 5),
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Vertical
            };

            var worklogHeader = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Vertical
            };
            worklogHeader.Children.Add(CreateHeader("admin.ticketapp.worklog", themeColor));
            worklogTop.Children.Add(worklogHeader);

            postponedWorklogDateInput = CreateDatePicker();
            worklogTop.Children.Add(
                CreateFieldGrid(CreateIcon("dateicon", false), CreateFieldStack(postponedWorklogDateInput, CreateUnderline(themeColor))));
            worklogGrid.Children.Add(worklogTop, 0, 0);

            postponedTimeInput = CreateEditor(40, "admin.ticketapp.worklog.inputtime.placeholder", Color.LightGray);
            postponedTimeInput.TextChanged += postponed_TextChanged;

            postponedworklogvalidationlabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                IsVisible = false,
                Text = Translate("admin.ticketapp.invalid.worklog"),
                TextColor = Color.Red
            };
            worklogGrid.Children.Add(
                CreateFieldGrid(CreateIcon("timeicon", false),
                    CreateFieldStack(postponedTimeInput, CreateUnderline(themeColor), postponedworklogvalidationlabel)), 0, 1);

            worklogDescInput = CreateEditor(70, "admin.ticketapp.worklog.description.placeholder", Color.DarkGray);
            worklogDescInput.HorizontalOptions = LayoutOptions.Fill;
            Grid.SetRow(worklogDescInput, 5);
            worklogGrid.Children.Add(
                CreateFieldGrid(CreateIcon("pencilicon", false), CreateFieldStack(worklogDescInput, CreateUnderline(themeColor))), 0, 2);

            var worklogFrame = new Frame
            {
                Padding = 10,
                HasShadow = false,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Content = worklogGrid
            };

            var worklogSection = new StackLayout
            {
                Padding = 0,
                HorizontalOptions = LayoutOptions.Center,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Center
            };
            worklogSection.Children.Add(worklogFrame);

            var sectionsGrid = new Grid();
            sectionsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            sectionsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            sectionsGrid.Children.Add(postponeSection, 0, 0);
            sectionsGrid.Children.Add(worklogSection, 0, 1);

            var scrollContent = new StackLayout
            {
                Padding = 0,
                Spacing = 0
            };
            scrollContent.Children.Add(sectionsGrid);

            var scrollView = new ScrollView
            {
                BackgroundColor = Color.White,
                Content = scrollContent
            };

            // Confirm button
            postponedticketbtn = new Button
            {
                Padding = 10,
                BackgroundColor = Color.White,
                BorderColor = themeColor,
                BorderWidth = 3,
                CornerRadius = 5,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Fill,
                Text = Translate("admin.ticketapp.postponedwithoptions"),
                TextColor = themeColor,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            postponedticketbtn.Clicked += postponedticket_Button_Clicked;

            var buttonGrid = new Grid
            {
                Padding = 10,
                VerticalOptions = LayoutOptions.Center
            };
            buttonGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            buttonGrid.Children.Add(postponedticketbtn, 0, 0);

            var buttonBar = new StackLayout
            {
                BackgroundColor = Color.White
            };
            buttonBar.Children.Add(buttonGrid);

            var rootGrid = new Grid
            {
                RowSpacing = 0
            };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = 60 });
            rootGrid.Children.Add(scrollView, 0, 0);
            rootGrid.Children.Add(buttonBar, 0, 1);

            Content = rootGrid;
        }

        private static string Translate(string key)
        {
            // Uses the Localization markup extension directly: it sets the key and calls
            // ProvideValue with a null service provider, then casts the result to string.
            var extension = new LanroTra.Localization.Localization { Localizationkey = key };
            return (string)extension.ProvideValue(null);
        }

        private static Thickness PlatformThickness(Thickness android, Thickness iOS)
        {
            // Android is checked first, then iOS; any other platform gets default(Thickness),
            // which is zero on every side. For example, the checkbox margin is (-5, -0.5, 0, 0) on
            // Android and (-7.3, 0, 0, 0) on iOS.
            if (Device.RuntimePlatform == Device.Android)
                return android;
            if (Device.RuntimePlatform == Device.iOS)
                return iOS;
            return default(Thickness);
        }

        private static StackLayout CreateHeader(string key, Color themeColor)
        {
            var header = new StackLayout
            {
                Padding = 5,
                HorizontalOptions = LayoutOptions.Center,
                Orientation = StackOrientation.Vertical,
                Spacing = 3,
                VerticalOptions = LayoutOptions.Center
            };
            header.Children.Add(new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = Translate(key),
                TextColor = themeColor,
                VerticalTextAlignment = TextAlignment.Center
            });
            return header;
        }

        private static Image CreateIcon(string source, bool alignTop)
        {
            // With alignTop true, the icon is pinned to the top with a vertical margin of 15. The
            // comment editor and make-public row use this so the icon lines up with their first
            // line rather than the centre of the taller field.
            return new Image
            {
                Source = source,
                HeightRequest = 35,
                WidthRequest = 35,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = alignTop ? LayoutOptions.Start : LayoutOptions.Center,
                Margin = alignTop ? new Thickness(0, 15) : new Thickness(0)
            };
        }

        private static BoxView CreateUnderline(Color themeColor)
        {
            // The underline is a 1.5-high bar in the theme colour, placed under each input. It
            // acts as the field's visible line because the inputs' own borders are transparent
            // with zero width.
            return new BoxView
            {
                BackgroundColor = themeColor,
                HeightRequest = 1.5,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.End
            };
        }

        private static StackLayout CreateFieldStack(params View[] children)
        {
            var stack = new StackLayout
            {
                Padding = 5,
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center
            };
            // Children are added in argument order, so they stack top to bottom: input, underline,
            // then the optional validation label.
            foreach (var child in children)
            {
                stack.Children.Add(child);
            }
            return stack;
        }

        private static Grid CreateFieldGrid(Image icon, View field)
        {
            // Column 0 auto-sizes to the 35-wide icon, and the star column gives the field all
            // remaining width.
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            grid.Children.Add(icon, 0, 0);
            grid.Children.Add(field, 1, 0);
            return grid;
        }

        private static CustomStyles.DatePickerCtrl CreateDatePicker()
        {
            var picker = new CustomStyles.DatePickerCtrl
            {
                BackgroundColor = Color.White,
                FontSize = 14,
                Format = "dd-MM-yyyy",
                HeightRequest = 40,
                TextColor = Color.Black
            };
            picker.SetValue(CustomStyles.DatePickerCtrl.BorderColorProperty, Color.Transparent);
            picker.SetValue(CustomStyles.DatePickerCtrl.BorderWidthProperty, 0);
            picker.SetValue(CustomStyles.DatePickerCtrl.CornerRadiusProperty, 5d);
            picker.SetValue(CustomStyles.DatePickerCtrl.IsCurvedCornersEnabledProperty, true);
            return picker;
        }

        /// <summary>
        /// The height varies by use: 100 for the postponement comment, 40 for the work time and 70
        /// for the work description.
        /// </summary>
        private static CustomStyles.CustomEditor CreateEditor(double height, string placeholderKey, Color placeholderColor)
        {
            var editor = new CustomStyles.CustomEditor
            {
                BackgroundColor = Color.White,
                FontSize = 14,
                HeightRequest = height,
                Placeholder = Translate(placeholderKey),
                PlaceholderColor = placeholderColor,
                TextColor = Color.Black
            };
            editor.SetValue(CustomStyles.CustomEditor.BorderColorProperty, Color.Transparent);
            editor.SetValue(CustomStyles.CustomEditor.BorderWidthProperty, 0);
            editor.SetValue(CustomStyles.CustomEditor.CornerRadiusProperty, 5d);
            editor.SetValue(CustomStyles.CustomEditor.IsCurvedCornersEnabledProperty, true);
            return editor;
        }
    }
}
