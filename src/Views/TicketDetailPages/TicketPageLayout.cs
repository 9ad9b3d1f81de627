/*
 * Builds Xamarin.Forms view trees in code for the ticket pages and keeps no state of its own.
 * Build sets up the page and returns a Parts object holding the outer grid, the content grid with
 * its header and tab rows, and the tab icons. The calling page then adds its own rows to Content
 * below row 1. TicketDetailPage, for example, adds a star row for its scrolling details and an
 * Auto row for its status buttons, and places overlays in Root's cell. The other helpers make form
 * pieces whose text is looked up through Translate, and they attach the handlers they are given
 * without keeping them.
 */
using System;
using LanroTra.CustomStyles;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;

namespace LanroTra.Views.TicketDetailPages
{
    /// <summary>
    /// The layout that the ticket detail, work log and comment pages share: the frame (the page
    /// settings, the content grid below the status bar, the header with the back button and the
    /// title, and the bar of four tabs with one of them selected), and the parts of the work log
    /// and comment forms: section headers, bottom lines and the edit popup.
    /// </summary>
    internal static class TicketPageLayout
    {
        /// <summary>
        /// The value passed to Build only decides which tab is drawn as selected. The tabs are
        /// always laid out left to right in the order of the AddTab calls.
        /// </summary>
        internal enum Tab { Info, WorkLog, Comment, Dependency }

        /// <summary>
        /// The parts of the frame the pages keep or add to. Content is already in Root; its rows 0
        /// and 1 (60 units each) hold the header and the tabs, and the page adds its own rows.
        /// </summary>
        internal sealed class Parts
        {
            /// <summary>
            /// The caller makes this the page Content and may add overlays to its single cell
            /// (0,0), so they cover the whole frame.
            /// </summary>
            internal Grid Root;
            internal Grid Content;
            internal Label Title;
            /// <summary>
            /// Only the work log tab's PancakeView is kept; the other three can be reached only
            /// through their images.
            /// </summary>
            internal PancakeView WorkLogTab;
            /// <summary>
            /// Each image is set through AddTab's out parameter, so the page can reach the icon of
            /// any tab.
            /// </summary>
            internal Image InfoImage;
            internal Image WorkLogImage;
            internal Image CommentImage;
            internal Image DependencyImage;
        }

        /// <summary>
        /// Sets up the page and builds its frame; the selected tab is filled with the theme colour
        /// and shows the white version of its icon.
        /// </summary>
        internal static Parts Build(ContentPage page, Color themeColor, Tab selected, EventHandler backClicked,
            EventHandler infoTapped, EventHandler workLogTapped, EventHandler commentTapped, EventHandler dependencyTapped)
        {
            // The iOS safe area is turned off, so the page can draw under the status bar; the
            // platform top padding set on Content below keeps the header clear of it.
            page.SetValue(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.UseSafeAreaProperty, false);
            page.BackgroundColor = themeColor;
            // The navigation bar and its back button are hidden; the header built below supplies
            // its own back button, wired to backClicked.
            NavigationPage.SetHasBackButton(page, false);
            NavigationPage.SetHasNavigationBar(page, false);

            var parts = new Parts();
            parts.Root = new Grid
            {
                BackgroundColor = themeColor,
                HorizontalOptions = LayoutOptions.Fill,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Fill
            };

            // A default Thickness is zero on every side, so on platforms other than Android and
            // iOS the content starts at the very top.
            Thickness contentPadding = default(Thickness);
            if (Device.RuntimePlatform == Device.Android)
            {
                contentPadding = new Thickness(0, 20, 0, 0);
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                contentPadding = new Thickness(0, 15, 0, 0);
            }

            parts.Content = new Grid
            {
                BackgroundColor = themeColor,
                ColumnSpacing = 0,
                HorizontalOptions = LayoutOptions.Fill,
                RowSpacing = 0,
                VerticalOptions = LayoutOptions.Fill,
                Padding = contentPadding
            };
            // Row 0 holds the header and row 1 the tab bar, both fixed at 60 units. Rows the page
            // adds start at index 2.
            parts.Content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            parts.Content.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });

            // Header: back button and title
            var headerGrid = new Grid
            {
                BackgroundColor = themeColor,
                RowSpacing = 0
            };
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            // 60 units fit the 50-unit back button plus its margin of 5 on each side: 5 + 50 + 5 =
            // 60.
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var backButton = new ImageButton
            {
                Margin = new Thickness(5),
                Padding = new Thickness(13),
                BackgroundColor = Color.Transparent,
                HeightRequest = 50,
                HorizontalOptions = LayoutOptions.Center,
                Source = ImageSource.FromFile("backbuttonicon"),
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 50
            };
            backButton.Clicked += backClicked;
            headerGrid.Children.Add(backButton, 0, 0);

            // The text is not set here; pages set it through Parts.Title. With one line and tail
            // truncation, a long title ends in an ellipsis instead of growing the header.
            parts.Title = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalOptions = LayoutOptions.Fill,
                HorizontalTextAlignment = TextAlignment.Start,
                LineBreakMode = LineBreakMode.TailTruncation,
                MaxLines = 1,
                TextColor = Color.White,
                VerticalOptions = LayoutOptions.Center
            };
            headerGrid.Children.Add(parts.Title, 1, 0);
            parts.Content.Children.Add(headerGrid, 0, 0);

            // Tabs: info, work log, comments, dependencies
            var tabButtonsLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                Orientation = StackOrientation.Horizontal,
                Spacing = 0
            };
            // A local function that captures selected, themeColor and tabButtonsLayout. It adds
            // the tab to the bar as a side effect and also returns it.
            PancakeView AddTab(Tab tab, Thickness margin, string icon, EventHandler tapped, out Image tabImage)
            {
                // The border is always in the theme colour, so unselected tabs look outlined and
                // the selected one looks filled. For example, with Tab.WorkLog the work log tab
                // gets the theme background and "worklogicon_white", while the other tabs get
                // white backgrounds and their plain icons.
                Color background = tab == selected ? themeColor : Color.White;
                tabImage = new Image
                {
                    BackgroundColor = background,
                    HorizontalOptions = LayoutOptions.Center,
                    MinimumWidthRequest = 40,
                    Source = ImageSource.FromFile(tab == selected ? icon + "_white" : icon),
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 40
                };
                var tabView = new PancakeView
                {
                    Margin = margin,
                    Padding = new Thickness(5),
                    BackgroundColor = background,
                    BorderColor = themeColor,
                    BorderThickness = 3f,
                    CornerRadius = new CornerRadius(8),
                    HeightRequest = 50,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    MinimumHeightRequest = 50,
                    Content = tabImage
                };
                // The handler is attached to a tap gesture on the whole PancakeView, so a tap
                // anywhere on the rounded tab fires it, not just a tap on the icon.
                var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                tap.Tapped += tapped;
                tabView.GestureRecognizers.Add(tap);
                tabButtonsLayout.Children.Add(tabView);
                return tabView;
            }
            // The outer edges get a margin of 6 and the inner edges 3, so neighbouring tabs sit 3
            // + 3 = 6 apart, the same as the gap at each end.
            AddTab(Tab.Info, new Thickness(6, 6, 3, 6), "infotabicon", infoTapped, out parts.InfoImage);
            parts.WorkLogTab = AddTab(Tab.WorkLog, new Thickness(3, 6, 3, 6), "worklogicon", workLogTapped, out parts.WorkLogImage);
            AddTab(Tab.Comment, new Thickness(3, 6, 3, 6), "commenttabicon", commentTapped, out parts.CommentImage);
            AddTab(Tab.Dependency, new Thickness(3, 6, 6, 6), "dependencytabicon", dependencyTapped, out parts.DependencyImage);
            parts.Content.Children.Add(tabButtonsLayout, 0, 1);

            // Content fills the root grid's only cell; anything the page adds to cell 0,0 later is
            // drawn on top of it.
            parts.Root.Children.Add(parts.Content, 0, 0);
            return parts;
        }

        /// <summary>
        /// Resolves the key through the app's Localization markup extension outside XAML, passing
        /// null as the service provider. A new instance is created on every call.
        /// </summary>
        internal static string Translate(string key) =>
            (string)new LanroTra.Localization.Localization { Localizationkey = key }.ProvideValue(null);

        /// <summary>
        /// A rounded form editor whose text is bound two-way to path on the view model.
        /// </summary>
        internal static CustomEditor CreateEditor(string placeholderKey, double height, string path, Color borderColor, double borderWidth)
        {
            var editor = new CustomEditor
            {
                BackgroundColor = Color.White,
                FontSize = 14,
                HeightRequest = height,
                Placeholder = Translate(placeholderKey),
                PlaceholderColor = Color.LightGray,
                TextColor = Color.Black
            };
            // Border colour and width come from the caller, but every editor gets a corner radius
            // of 5 with curved corners enabled, all set through CustomEditor's bindable
            // properties.
            editor.SetValue(CustomEditor.BorderColorProperty, borderColor);
            editor.SetValue(CustomEditor.BorderWidthProperty, borderWidth);
            editor.SetValue(CustomEditor.CornerRadiusProperty, 5d);
            editor.SetValue(CustomEditor.IsCurvedCornersEnabledProperty, true);
            // The two-way binding writes typed text back to the property at path. The path is
            // resolved against the editor's BindingContext, which it inherits from its parents
            // when not set directly.
            editor.SetBinding(Editor.TextProperty, path, BindingMode.TwoWay);
            return editor;
        }

        /// <summary>
        /// The line in the theme colour under a field or a section.
        /// </summary>
        internal static BoxView CreateBottomLine(Color themeColor) => new BoxView
        {
            BackgroundColor = themeColor,
            HeightRequest = 1.5,
            HorizontalOptions = LayoutOptions.Fill,
            VerticalOptions = LayoutOptions.End
        };

        /// <summary>
        /// The header row of a collapsible section: its title and the expand or collapse button.
        /// </summary>
        internal static Grid CreateSectionHeader(Color themeColor, string title, string icon, EventHandler tapped, out ImageButton collapseButton)
        {
            // A star column holds the title and a 40-unit column holds the 30-unit collapse
            // button.
            var headerGrid = new Grid { Padding = new Thickness(10, 5) };
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
            headerGrid.Children.Add(new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                Text = title,
                TextColor = themeColor,
                VerticalOptions = LayoutOptions.Center
            }, 0, 0);
            // The button is handed back through out so the caller can reach it after the header is
            // built.
            collapseButton = new ImageButton
            {
                BackgroundColor = Color.Transparent,
                HeightRequest = 30,
                Source = ImageSource.FromFile(icon),
                WidthRequest = 30
            };
            // The handler goes on the ImageButton's Clicked event, not on a tap gesture, so only
            // the button reacts, not the title.
            collapseButton.Clicked += tapped;
            headerGrid.Children.Add(collapseButton, 1, 0);
            return headerGrid;
        }

        /// <summary>
        /// The edit popup over the whole page, shown while the view model's visiblePath is true: a
        /// white card with the title, the given fields, and the cancel and save buttons.
        /// popupStack is the card's stack of views.
        /// </summary>
        internal static StackLayout CreateEditPopup(Color themeColor, string visiblePath, string title,
            EventHandler cancelClicked, EventHandler saveClicked, out StackLayout popupStack, params View[] fields)
        {
            // The outer layout is the dimmed backdrop: black at 50% alpha, with 20 units of
            // padding insetting the card from the edges.
            var popupLayout = new StackLayout
            {
                Padding = new Thickness(20),
                BackgroundColor = Color.FromRgba(0, 0, 0, 0.5)
            };
            // Nothing here shows or hides the popup directly; its visibility follows the bound
            // view model property.
            popupLayout.SetBinding(VisualElement.IsVisibleProperty, visiblePath);

            popupStack = new StackLayout { Spacing = 0 };
            popupStack.Children.Add(new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = 18,
                HorizontalTextAlignment = TextAlignment.Center,
                Text = title,
                TextColor = themeColor
            });
            // The fields are added in the order given, between the title and the buttons. With no
            // fields, the card holds only the title and the buttons.
            foreach (var field in fields)
            {
                popupStack.Children.Add(field);
            }

            // Two equal star columns give cancel and save half the width each, 10 units apart.
            var popupButtonsGrid = new Grid { Margin = new Thickness(0, 10, 0, 0), ColumnSpacing = 10 };
            popupButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            popupButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            var popupCloseButton = new Button
            {
                BackgroundColor = Color.White,
                BorderColor = themeColor,
                BorderWidth = 3,
                CornerRadius = 5,
                Text = Translate("admin.ticketapp.cancel"),
                TextColor = themeColor
            };
            popupCloseButton.Clicked += cancelClicked;
            popupButtonsGrid.Children.Add(popupCloseButton, 0, 0);
            var popupSaveButton = new Button
            {
                BackgroundColor = themeColor,
                BorderColor = themeColor,
                BorderWidth = 3,
                CornerRadius = 5,
                Text = Translate("admin.ticketapp.waitforcustomersaveoptions"),
                TextColor = Color.White
            };
            popupSaveButton.Clicked += saveClicked;
            popupButtonsGrid.Children.Add(popupSaveButton, 1, 0);
            popupStack.Children.Add(popupButtonsGrid);

            // CenterAndExpand centres the card vertically within the backdrop.
            popupLayout.Children.Add(new Frame
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                CornerRadius = 8,
                HasShadow = false,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Content = popupStack
            });
            // Only the backdrop is returned; the card's contents stay reachable through
            // popupStack, where the buttons grid is the last child.
            return popupLayout;
        }
    }
}
