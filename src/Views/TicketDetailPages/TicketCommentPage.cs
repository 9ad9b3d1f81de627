/*
 * Builds the comment tab of a ticket page entirely in code, on the frame that
 * TicketPageLayout.Build returns with its title and tab images. The content column stacks an
 * add-comment form, a watcher section and a pull-to-refresh comment list, each shown through paths
 * bound on the page's BindingContext; an edit popup is laid over the whole page last. Comment rows
 * come from the nested CommentGridDataTemplate, whose attachment icons come from
 * AttachmentGridDataTemplate through CreateAttachmentIconTemplate. Swipe actions, the watcher
 * search and the form buttons call handlers on this page by name, and rows look the theme colour
 * up in resources each time one is built.
 */
using ImageCircle.Forms.Plugin.Abstractions;
using LanroTra.CustomStyles;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using static LanroTra.Views.TicketDetailPages.TicketPageLayout;

namespace LanroTra.Views.TicketDetailPages
{
    public partial class TicketCommentPage : ContentPage
    {
        /// <summary>
        /// Root grid from TicketPageLayout.Build and the page's Content; the edit popup is added to
        /// its cell 0,0 after everything else, so it is drawn above the tabs and content.
        /// </summary>
        private Grid tcMainGrid;
        /// <summary>
        /// The title and the four tab images are taken from the parts the shared builder returns,
        /// not created here; worklogbtn is the work-log tab's container from those parts.
        /// </summary>
        private Label TitleLabel;
        private Image infotabbutton;
        private PancakeView worklogbtn;
        private Image worklogtabbutton;
        private Image commenttabbutton;
        private Image dependencytabbutton;
        /// <summary>
        /// The add form's editor, bound to Comment; text changes and focus changes go to
        /// credential_TextChange, addcomment_focused and addcomment_unfocused.
        /// </summary>
        private CustomEditor commentsEditor;
        /// <summary>
        /// Its Clicked event runs addComments_Button_Clicked.
        /// </summary>
        private Button AddCommentBTN;
        /// <summary>
        /// Watcher search box with the theme-coloured rounded border; every text change runs
        /// txtwatcherEmployee_TextChanged.
        /// </summary>
        private CustomEntry txtwatcherEmployee;
        /// <summary>
        /// Starts hidden and 150 units tall; a chosen row goes to CtwatcherListView_ItemSelected.
        /// </summary>
        private ListView ctwatcherListView;
        private StackLayout WatcherSection;
        /// <summary>
        /// Vertical stack placed in row 2 of the content grid, holding in order: the collapsed and
        /// expanded add form, a line, the collapsed and expanded watcher section, a line and the
        /// comment list.
        /// </summary>
        private StackLayout commentparentbgheight;
        private StackLayout commentTicketListView;
        /// <summary>
        /// Comment list bound to TicketCommentListCollection with selection off, so rows act only
        /// through swipes; rows have uneven heights built by CommentGridDataTemplate.
        /// </summary>
        private ListView TicketCommentListView;
        /// <summary>
        /// Assigned through CreateEditPopup's out parameter; that call also receives the
        /// EditCommentPopUpVisible path, the popup editor, the make-public row and the edit file
        /// list.
        /// </summary>
        private StackLayout commentsEditorPopup;
        /// <summary>
        /// Expand and collapse buttons come from CreateSectionHeader and both run
        /// Collapse_Button_Clicked; which header shows follows the bound collapseButtonStackLayOut
        /// and addCommentStackLayOut values.
        /// </summary>
        private ImageButton expandCommentButton;
        private ImageButton collapseCommentButton;
        /// <summary>
        /// Two-way bound to MakePublic, and tapping its label runs Makepubliccheckbox_label_tap;
        /// the popup's box is bound to EditMakePublic instead.
        /// </summary>
        private XLabs.Forms.Controls.CheckBox makePublicCheckbox;
        /// <summary>
        /// Its command is bound to AddAttachmentCommand; the popup's button uses
        /// AddEditAttachmentCommand.
        /// </summary>
        private ImageButton attachmentButton;
        /// <summary>
        /// Picked files of the add form: items from ObTicketFilesList and height from ListHeight,
        /// so the bound model sizes the list.
        /// </summary>
        private ListView TicketFilesListView;
        /// <summary>
        /// Watcher headers have no title; both buttons run Collapse_WatcherButton_Clicked, with
        /// visibility bound to collapseWatcherButtonStackLayOut and watcherCommentStackLayOut.
        /// </summary>
        private ImageButton expandWatcherButton;
        private ImageButton collapseWatcherButton;
        /// <summary>
        /// Bindable stack of employee watchers from CommentEmployeeWatcherList, each row built by
        /// CreateWatcherItemTemplate with a swipe Delete.
        /// </summary>
        private StackLayout CommentWatcherEmployeeListView;
        /// <summary>
        /// Contact watchers from CommentContactWatcherList use CreateCommentHeaderTemplate, which
        /// has no swipe action; the whole stack hides by the bound CommentWatcherContactListView
        /// flag.
        /// </summary>
        private StackLayout CommentWatcherContactListView;
        private CustomEditor commentsEditorPopupInput;
        private XLabs.Forms.Controls.CheckBox editMakePublicCheckbox;
        private ImageButton editAttachmentButton;
        /// <summary>
        /// The popup's file list, bound to ObEditTicketFilesList and sized by ListEditHeight.
        /// </summary>
        private ListView EditTicketFilesListView;

        /// <summary>
        /// Builds the page in code; the comment tab starts selected. The add form, the watcher
        /// section and their collapse rows, the comment list and the edit popup are bound to
        /// TicketCommentpageViewModel.
        /// </summary>
        private void InitializeComponent()
        {
            Color themeColor = GetThemeColor();

            // Check box and label of the make-public flag; tapping the label toggles the flag too.
            Grid CreateMakePublicRow(string path, System.EventHandler labelTapped, out XLabs.Forms.Controls.CheckBox checkbox)
            {
                checkbox = new XLabs.Forms.Controls.CheckBox
                {
                    HorizontalOptions = LayoutOptions.Start,
                    TextColor = themeColor,
                    VerticalOptions = LayoutOptions.Center
                };
                checkbox.SetBinding(XLabs.Forms.Controls.CheckBox.CheckedProperty, path, BindingMode.TwoWay);
                var makePublicLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    Text = Translate("admin.ticketapp.comment.makepublic"),
                    TextColor = Color.Black,
                    VerticalOptions = LayoutOptions.Center
                };
                var makePublicTap = new TapGestureRecognizer();
                makePublicTap.Tapped += labelTapped;
                makePublicLabel.GestureRecognizers.Add(makePublicTap);
                var makePublicGrid = new Grid { ColumnSpacing = 5 };
                makePublicGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
                makePublicGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
                makePublicGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                makePublicGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });
                makePublicGrid.Children.Add(checkbox, 0, 0);
                makePublicGrid.Children.Add(makePublicLabel, 1, 0);
                return makePublicGrid;
            }

            // Attach button of a form; the command opens the Document / Camera / library sheet.
            ImageButton CreateAttachButton(string command)
            {
                var attachButton = new ImageButton
                {
                    BackgroundColor = Color.Transparent,
                    HeightRequest = 30,
                    Source = ImageSource.FromFile("plus_icon"),
                    WidthRequest = 30
                };
                attachButton.SetBinding(ImageButton.CommandProperty, command);
                return attachButton;
            }

            // Files picked for a form (SingleAttachmentItemView rows), 50 units a row.
            ListView CreateAttachmentList(string itemsPath, string heightPath)
            {
                var attachmentList = new ListView
                {
                    BackgroundColor = Color.White,
                    HasUnevenRows = true,
                    SeparatorVisibility = SeparatorVisibility.None,
                    ItemTemplate = CreateAttachmentItemTemplate()
                };
                attachmentList.SetBinding(ListView.ItemsSourceProperty, itemsPath);
                attachmentList.SetBinding(VisualElement.HeightRequestProperty, heightPath);
                return attachmentList;
            }

            var parts = TicketPageLayout.Build(this, themeColor, TicketPageLayout.Tab.Comment, backbutton_Clicked,
                infotabbutton_Clicked, worklogtabbutton_Clicked, commenttabbutton_Clicked, dependencytabbutton_Clicked);
            tcMainGrid = parts.Root;
            Grid contentGrid = parts.Content;
            contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            TitleLabel = parts.Title;
            infotabbutton = parts.InfoImage;
            worklogbtn = parts.WorkLogTab;
            worklogtabbutton = parts.WorkLogImage;
            commenttabbutton = parts.CommentImage;
            dependencytabbutton = parts.DependencyImage;

            commentparentbgheight = new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Fill
            };

            // Add form, or only its header while collapsed
            var collapsedLayout = new StackLayout { BackgroundColor = Color.White };
            collapsedLayout.SetBinding(VisualElement.IsVisibleProperty, "collapseButtonStackLayOut");
            collapsedLayout.Children.Add(CreateSectionHeader(themeColor, Translate("admin.ticketapp.ticketcomment"), "expandicon", Collapse_Button_Clicked, out expandCommentButton));
            commentparentbgheight.Children.Add(collapsedLayout);

            var addLayout = new StackLayout { BackgroundColor = Color.White, Padding = new Thickness(10, 0, 10, 5), Spacing = 0 };
            addLayout.SetBinding(VisualElement.IsVisibleProperty, "addCommentStackLayOut");
            addLayout.Children.Add(CreateSectionHeader(themeColor, Translate("admin.ticketapp.ticketcomment"), "collapseicon", Collapse_Button_Clicked, out collapseCommentButton));

            commentsEditor = CreateEditor("admin.ticketapp.ticketcomment", 80, "Comment", themeColor, 1d);
            commentsEditor.TextChanged += credential_TextChange;
            commentsEditor.Focused += addcomment_focused;
            commentsEditor.Unfocused += addcomment_unfocused;
            addLayout.Children.Add(commentsEditor);

            var makePublicRow = CreateMakePublicRow("MakePublic", Makepubliccheckbox_label_tap, out makePublicCheckbox);
            attachmentButton = CreateAttachButton("AddAttachmentCommand");
            makePublicRow.Children.Add(attachmentButton, 2, 0);
            addLayout.Children.Add(makePublicRow);
            TicketFilesListView = CreateAttachmentList("ObTicketFilesList", "ListHeight");
            addLayout.Children.Add(TicketFilesListView);

            AddCommentBTN = new Button
            {
                Margin = new Thickness(0, 5),
                Padding = new Thickness(10),
                BorderColor = themeColor,
                BorderWidth = 3,
                CornerRadius = 5,
                HorizontalOptions = LayoutOptions.Fill,
                Text = Translate("admin.ticketapp.ticketcomment")
            };
            AddCommentBTN.Clicked += addComments_Button_Clicked;
            addLayout.Children.Add(AddCommentBTN);
            commentparentbgheight.Children.Add(addLayout);
            commentparentbgheight.Children.Add(CreateBottomLine(themeColor));

            // Watchers: search an employee to add, employee watchers (swipe to remove), contacts
            var collapsedWatcherLayout = new StackLayout { BackgroundColor = Color.White };
            collapsedWatcherLayout.SetBinding(VisualElement.IsVisibleProperty, "collapseWatcherButtonStackLayOut");
            collapsedWatcherLayout.Children.Add(CreateSectionHeader(themeColor, null, "expandicon", Collapse_WatcherButton_Clicked, out expandWatcherButton));
            commentparentbgheight.Children.Add(collapsedWatcherLayout);

            var watcherLayout = new StackLayout { BackgroundColor = Color.White, Padding = new Thickness(10, 0, 10, 5), Spacing = 0 };
            watcherLayout.SetBinding(VisualElement.IsVisibleProperty, "watcherCommentStackLayOut");
            watcherLayout.Children.Add(CreateSectionHeader(themeColor, null, "collapseicon", Collapse_WatcherButton_Clicked, out collapseWatcherButton));

            txtwatcherEmployee = new CustomEntry
            {
                BackgroundColor = Color.White,
                FontSize = 14,
                HeightRequest = 40,
                TextColor = Color.Black
            };
            txtwatcherEmployee.SetValue(CustomEntry.BorderColorProperty, themeColor);
            txtwatcherEmployee.SetValue(CustomEntry.BorderWidthProperty, 1d);
            txtwatcherEmployee.SetValue(CustomEntry.CornerRadiusProperty, 5d);
            txtwatcherEmployee.SetValue(CustomEntry.IsCurvedCornersEnabledProperty, true);
            txtwatcherEmployee.TextChanged += txtwatcherEmployee_TextChanged;
            watcherLayout.Children.Add(new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children =
                {
                    new Image { HeightRequest = 30, Source = ImageSource.FromFile("usericon"), VerticalOptions = LayoutOptions.Center, WidthRequest = 30 },
                    new StackLayout { HorizontalOptions = LayoutOptions.FillAndExpand, Spacing = 0, Children = { txtwatcherEmployee, CreateBottomLine(themeColor) } }
                }
            });

            ctwatcherListView = new ListView
            {
                BackgroundColor = Color.White,
                HeightRequest = 150,
                IsVisible = false,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = CreateWatcherSearchItemTemplate()
            };
            ctwatcherListView.ItemSelected += CtwatcherListView_ItemSelected;
            watcherLayout.Children.Add(ctwatcherListView);

            WatcherSection = new StackLayout { BackgroundColor = Color.White, Spacing = 0 };
            CommentWatcherEmployeeListView = new StackLayout { Spacing = 0 };
            BindableLayout.SetItemTemplate(CommentWatcherEmployeeListView, CreateWatcherItemTemplate());
            CommentWatcherEmployeeListView.SetBinding(BindableLayout.ItemsSourceProperty, "CommentEmployeeWatcherList");
            WatcherSection.Children.Add(CommentWatcherEmployeeListView);
            CommentWatcherContactListView = new StackLayout { Spacing = 0 };
            BindableLayout.SetItemTemplate(CommentWatcherContactListView, CreateCommentHeaderTemplate());
            CommentWatcherContactListView.SetBinding(BindableLayout.ItemsSourceProperty, "CommentContactWatcherList");
            CommentWatcherContactListView.SetBinding(VisualElement.IsVisibleProperty, "CommentWatcherContactListView");
            WatcherSection.Children.Add(CommentWatcherContactListView);
            watcherLayout.Children.Add(WatcherSection);
            commentparentbgheight.Children.Add(watcherLayout);
            commentparentbgheight.Children.Add(CreateBottomLine(themeColor));

            // Comment list; pull to refresh reloads it (RefreshCommand is set by the constructor)
            commentTicketListView = new StackLayout
            {
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            TicketCommentListView = new ListView
            {
                BackgroundColor = Color.White,
                HasUnevenRows = true,
                IsPullToRefreshEnabled = true,
                RefreshControlColor = themeColor,
                SelectionMode = ListViewSelectionMode.None,
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalOptions = LayoutOptions.FillAndExpand,
                ItemTemplate = new DataTemplate(new CommentGridDataTemplate { root = this }.LoadDataTemplate)
            };
            TicketCommentListView.SetBinding(ListView.ItemsSourceProperty, "TicketCommentListCollection");
            commentTicketListView.Children.Add(TicketCommentListView);
            commentparentbgheight.Children.Add(commentTicketListView);
            contentGrid.Children.Add(commentparentbgheight, 0, 2);

            // Edit popup over the whole page
            commentsEditorPopupInput = CreateEditor("admin.ticketapp.ticketcomment", 100, "EditComment", themeColor, 1d);
            var editMakePublicRow = CreateMakePublicRow("EditMakePublic", EditMakepubliccheckbox_label_tap, out editMakePublicCheckbox);
            editAttachmentButton = CreateAttachButton("AddEditAttachmentCommand");
            editMakePublicRow.Children.Add(editAttachmentButton, 2, 0);
            EditTicketFilesListView = CreateAttachmentList("ObEditTicketFilesList", "ListEditHeight");
            var popupLayout = CreateEditPopup(themeColor, "EditCommentPopUpVisible", Translate("admin.ticketapp.ticketcomment"),
                editCommentPopupClose_Button_Clicked, editcommentpopup_Button_Clicked, out commentsEditorPopup,
                commentsEditorPopupInput, editMakePublicRow, EditTicketFilesListView);
            tcMainGrid.Children.Add(popupLayout, 0, 0);

            Content = tcMainGrid;
        }

        /// <summary>
        /// Row of the watcher search results: gray text with a light gray selected background;
        /// static because it reads no page state.
        /// </summary>
        private static DataTemplate CreateWatcherSearchItemTemplate()
        {
            return new DataTemplate(() =>
            {
                Label watcherLabel = new Label
                {
                    HorizontalOptions = LayoutOptions.Start,
                    TextColor = Color.Gray,
                    VerticalOptions = LayoutOptions.Center
                };
                // The path is lowercase label; binding paths match property names exactly, so the
                // row type must expose label, as Obj does.
                watcherLabel.SetBinding(Label.TextProperty, "label");

                StackLayout separator = new StackLayout
                {
                    BackgroundColor = Color.LightGray,
                    HeightRequest = 1,
                    HorizontalOptions = LayoutOptions.Fill
                };

                StackLayout container = new StackLayout
                {
                    Padding = new Thickness(5),
                    Orientation = StackOrientation.Horizontal,
                    VerticalOptions = LayoutOptions.Center
                };
                container.Children.Add(watcherLabel);
                container.Children.Add(separator);

                CustomViewCell cell = new CustomViewCell();
                // Painted by the CustomViewCell renderer while the row is selected.
                cell.SetValue(CustomViewCell.SelectedItemBackgroundColorProperty, Color.LightGray);
                cell.View = container;
                return cell;
            });
        }

        /// <summary>
        /// Row of an employee watcher: placeholder avatar and name, with a Delete pane revealed by
        /// swiping.
        /// </summary>
        private DataTemplate CreateWatcherItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var itemLayout = new StackLayout
                {
                    Padding = new Thickness(0),
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.Fill,
                    Spacing = 0
                };

                // Delete pane 100 units wide in the theme colour, with the icon in the star row
                // above the label in the auto row.
                var deleteGrid = new Grid
                {
                    Padding = new Thickness(5),
                    BackgroundColor = GetThemeColor(),
                    WidthRequest = 100
                };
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
                // ClassId carries the watcher's Value, so removeWatcher_Button_Clicked can tell
                // from its sender which watcher was swiped.
                deleteItem.SetBinding(Element.ClassIdProperty, new Binding("Value"));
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
                contentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                // One row; column 0 sizes to the 40-unit avatar and column 1 takes the rest for
                // the name.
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

                // The avatar is a fixed placeholder, not bound to the watcher.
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
                // Capital-L Label here, unlike the search rows' label.
                nameLabel.SetBinding(Label.TextProperty, new Binding("Label"));
                Grid.SetRow(nameLabel, 0);
                Grid.SetColumn(nameLabel, 1);
                contentGrid.Children.Add(nameLabel);

                contentLayout.Children.Add(contentGrid);

                // RightItems are revealed when the row is swiped from its right edge.
                var swipeView = new SwipeView
                {
                    RightItems = rightItems,
                    Content = contentLayout
                };
                itemLayout.Children.Add(swipeView);

                // A 1.5-unit theme-coloured rule under each row.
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
        /// Page resources win over the application's, so a page can restyle its rows; several
        /// templates call this once for every row they create.
        /// </summary>
        private Color GetThemeColor()
        {
            if (Resources != null && Resources.TryGetValue("ThemeColor", out var value))
                return (Color)value;
            // The indexer throws KeyNotFoundException if the app has no ThemeColor, and the cast
            // throws if the value is not a Color.
            return (Color)Application.Current.Resources["ThemeColor"];
        }

        #region DataTemplates
        /// <summary>
        /// Row of a contact watcher: the same avatar, name and rule as the employee row but with no
        /// SwipeView, so contacts can't be removed from here.
        /// </summary>
        private DataTemplate CreateCommentHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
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
                // Plain Add keeps the row and column set earlier as attached values: avatar at 0,0
                // and title at 0,1.
                headerGrid.Children.Add(avatarLayout);
                headerGrid.Children.Add(titleLabel);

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
        /// Row of a picked-file list: a SingleAttachmentItemView in a cell with a light gray
        /// selected background; the view gets the row's item as its binding context through the
        /// cell.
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
        #endregion

        //Comment items gridview
        private sealed partial class CommentGridDataTemplate
        {
            /// <summary>
            /// The page whose handlers the swipe items call; it must be set before the template
            /// runs, since LoadDataTemplate subscribes root's handlers and would throw on null.
            /// </summary>
            internal TicketCommentPage root;

            /// <summary>
            /// Builds one comment row: a SwipeView with Delete and Edit on the right, content of
            /// avatar, name, text, date, public mark and attachment icons, then a 2-unit theme
            /// rule.
            /// </summary>
            internal object LoadDataTemplate()
            {
                //Grid Comment Template
                var deleteGrid = new Grid()
                {
                    Padding = 5,
                    BackgroundColor = (Color)Application.Current.Resources["ThemeColor"],
                    WidthRequest = 100,
                    RowDefinitions =
                    {
                        new RowDefinition{Height=new GridLength(1,GridUnitType.Star)},
                        new RowDefinition{Height=GridLength.Auto}
                    }
                };

                //Add delete icon
                {
                    var deleteIcon = new Image
                    {
                        HeightRequest = 50,
                        MinimumHeightRequest = 50,
                        HorizontalOptions = LayoutOptions.Center,
                        Source = "swipebtndelete",
                        VerticalOptions = LayoutOptions.Center
                    };
                    // Add(view, column, row): the icon goes in row 0, over the label in row 1.
                    deleteGrid.Children.Add(deleteIcon, 0, 0);

                    var deleteIconLabel = new Label
                    {
                        FontAttributes = FontAttributes.Bold,
                        HorizontalOptions = LayoutOptions.Center,
                        HorizontalTextAlignment = TextAlignment.Center,
                        Text = "Delete",
                        TextColor = Color.White,
                        VerticalOptions = LayoutOptions.Center,
                        VerticalTextAlignment = TextAlignment.Center
                    };
                    deleteGrid.Children.Add(deleteIconLabel, 0, 1);
                }

                var deleteItem = new SwipeItemView
                {
                    Content = deleteGrid,
                };
                // ClassId carries the comment Id, which removeComments_Button_Clicked can read
                // from its sender.
                deleteItem.SetBinding(ClassIdProperty, "Id");
                deleteItem.Invoked += root.removeComments_Button_Clicked;
                // Delete shows only on the signed-in user's own comments.
                deleteItem.SetBinding(IsVisibleProperty, "IsCurrentLogin");

                // Edit pane: a 2-unit theme strip in column 0 and a white 100-unit box with the
                // icon and a theme-coloured label in column 1.
                var editItem = new SwipeItemView
                {
                    Content = new Grid
                    {
                        BackgroundColor = (Color)Application.Current.Resources["ThemeColor"],
                        ColumnSpacing = 0,
                        RowSpacing = 0,
                        ColumnDefinitions =
                        {
                            new ColumnDefinition{Width=GridLength.Auto },
                            new ColumnDefinition{Width=new GridLength(1, GridUnitType.Star)}
                        },
                        Children =
                        {
                            //Add highlight
                            {
                                new BoxView
                                {
                                    BackgroundColor = (Color)Application.Current.Resources["ThemeColor"],
                                    HorizontalOptions = LayoutOptions.Fill,
                                    MinimumWidthRequest = 2,
                                    VerticalOptions = LayoutOptions.Fill,
                                    WidthRequest = 2
                                },
                                0, 0
                            },

                            //Add edit box
                            {
                                new Grid
                                {
                                    Padding = 5,
                                    BackgroundColor = Color.White,
                                    ColumnSpacing = 0,
                                    RowSpacing = 0,
                                    WidthRequest = 100,
                                    RowDefinitions =
                                    {
                                        //Edit icon
                                        new RowDefinition{Height=new GridLength(1,GridUnitType.Star)},
                                        new RowDefinition{Height=GridLength.Auto}
                                    },
                                    Children =
                                    {
                                        {
                                            new Image
                                            {
                                                HeightRequest = 50,
                                                MinimumHeightRequest = 50,
                                                HorizontalOptions = LayoutOptions.Center,
                                                Source = "editicon",
                                                VerticalOptions = LayoutOptions.Center
                                            },
                                            0, 0
                                        },
                                        //Edit icon label
                                        {
                                            new Label{
                                                FontAttributes= FontAttributes.Bold,
                                                HorizontalOptions = LayoutOptions.Center,
                                                HorizontalTextAlignment = TextAlignment.Center,
                                                Text = "Edit",
                                                TextColor = (Color)Application.Current.Resources["ThemeColor"],
                                                VerticalOptions = LayoutOptions.Center,
                                                VerticalTextAlignment = TextAlignment.Center
                                            },
                                            0, 1
                                        }
                                    }
                                },
                                1, 0
                            }
                        }
                    }
                };
                editItem.SetBinding(ClassIdProperty, "Id");
                // The same Id-in-ClassId scheme; swiping runs editCommentPopupopen_Button_Clicked
                // with the row's Id on the sender.
                editItem.Invoked += root.editCommentPopupopen_Button_Clicked;
                editItem.SetBinding(IsVisibleProperty, "IsCurrentLogin");

                //Bind avatar image
                var avatarImage = new CircleImage
                {
                    Margin = 2,
                    Aspect = Aspect.AspectFill,
                    HeightRequest = 65,
                    HorizontalOptions = LayoutOptions.Center,
                    MinimumHeightRequest = 65,
                    MinimumWidthRequest = 65,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 65
                };
                // The avatar source is bound straight to AvatarUrl with no converter.
                avatarImage.SetBinding(Image.SourceProperty, "AvatarUrl");

                //Bind commenter name
                var commenterNameLabel = new Label
                {
                    Margin = new Thickness(0,-3,0,0),
                    FontAttributes=FontAttributes.Bold,
                    TextColor=Color.Black,
                    VerticalOptions=LayoutOptions.Start
                };
                commenterNameLabel.SetBinding(Label.TextProperty, "CommenterName");

                //Bind comment text
                var commentLabel = new Label
                {
                    FontSize=12,
                    LineBreakMode=LineBreakMode.TailTruncation,
                    MaxLines=2,
                    VerticalOptions=LayoutOptions.Start
                };
                // HTML goes through the app's HtmlToStringConverter: "<p>Hi</p><p>there</p>"
                // becomes "Hi", a new line, "there", and two lines show before tail truncation.
                // The indexer throws if that resource is missing.
                commentLabel.SetBinding(Label.TextProperty, new Binding
                {
                    Converter=((IValueConverter)Application.Current.Resources["HtmlToStringConverter"]),
                    Path="Comment"
                });

                //Bind date posted
                var insertDateLabel = new Label
                {
                    FontAttributes=FontAttributes.Italic,
                    FontSize=12,
                    VerticalOptions=LayoutOptions.Start
                };
                // InsertDate is shown as bound, with no format.
                insertDateLabel.SetBinding(Label.TextProperty, "InsertDate");

                var publicLabel = new Label
                {
                    Text=(string)new LanroTra.Localization.Localization
                    {
                        // The text is looked up once, when the row is built, through the
                        // localization extension's ProvideValue; the label shows only while
                        // MakePublic is true.
                        Localizationkey = "admin.ticketapp.comment.public"
                    }.ProvideValue(null),
                    TextColor=(Color)Application.Current.Resources["ThemeColor"],
                    VerticalOptions=LayoutOptions.Start
                };
                publicLabel.SetBinding(IsVisibleProperty, "MakePublic");

                //Attachment
                var attachmentGridView = new CustomStyles.WrapGridView
                {
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    IsVisible = true,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    NumOfColumns = 8,
                    Spacing = 0,
                    ItemTemplate = new DataTemplate(new AttachmentGridDataTemplate { root = root }.LoadDataTemplate)
                };

                //Bind attachments
                attachmentGridView.SetBinding(CustomStyles.WrapGridView.ItemsSourceProperty, "AttachmentModelList");

                var swipeView = new SwipeView
                {
                    Content = new StackLayout
                    {
                        Margin = 0,
                        Padding = 10,
                        BackgroundColor = Color.White,
                        HorizontalOptions = LayoutOptions.Fill,
                        Orientation = StackOrientation.Vertical,
                        Spacing = 0,
                        VerticalOptions = LayoutOptions.Fill,
                        Children =
                        {
                            new StackLayout
                            {
                                Padding = 0,
                                BackgroundColor = Color.White,
                                HorizontalOptions = LayoutOptions.Fill,
                                VerticalOptions = LayoutOptions.Fill,
                                Children =
                                {
                                    new Grid
                                    {
                                        // Two rows and two columns: avatar at 0,0, the text stack
                                        // at 1,0, and the attachments added with left 0, right 2,
                                        // top 1, bottom 2, so they span both columns of row 1.
                                        ColumnSpacing = 0,
                                        RowSpacing = 0,
                                        RowDefinitions=
                                        {
                                            new RowDefinition { Height = new GridLength(1,GridUnitType.Star) },
                                            new RowDefinition { Height = GridLength.Auto }
                                        },
                                        ColumnDefinitions=
                                        {
                                            new ColumnDefinition{ Width=new GridLength(1,GridUnitType.Auto)},
                                            new ColumnDefinition{ Width=new GridLength(1,GridUnitType.Star)},
                                        },
                                        Children=
                                        {
                                            { avatarImage, 0, 0 },
                                            {
                                                new StackLayout
                                                {
                                                    Margin = 0,
                                                    Padding = new Thickness(5,0),
                                                    BackgroundColor = Color.White,
                                                    HorizontalOptions = LayoutOptions.Fill,
                                                    Orientation = StackOrientation.Vertical,
                                                    Spacing = 0,
                                                    VerticalOptions = LayoutOptions.Center,
                                                    Children =
                                                    {
                                                        commenterNameLabel,
                                                        commentLabel,
                                                        insertDateLabel,
                                                        publicLabel,
                                                    }
                                                },
                                                1, 0
                                            },
                                            { attachmentGridView, 0, 2, 1, 2 }
                                        }
                                    }
                                }
                            }
                        }
                    }
                };
                // Rows of other users can't be swiped at all; the Delete and Edit visibility
                // bindings hide the actions as well.
                swipeView.SetBinding(IsEnabledProperty, "IsCurrentLogin");
                // Delete is added before Edit, and the SwipeView lays RightItems out in that
                // order.
                swipeView.RightItems.Add(deleteItem);
                swipeView.RightItems.Add(editItem);

                // A plain ViewCell; the list's uneven rows let the row height follow its
                // attachments.
                return new ViewCell
                {
                    View = new StackLayout
                    {
                        BackgroundColor = Color.White,
                        HorizontalOptions = LayoutOptions.Fill,
                        Spacing = 0,
                        VerticalOptions = LayoutOptions.Fill,
                        Children =
                        {
                            swipeView,
                            new BoxView
                            {
                                BackgroundColor = (Color)Application.Current.Resources["ThemeColor"],
                                HeightRequest = 2,
                                HorizontalOptions = LayoutOptions.Fill,
                                VerticalOptions = LayoutOptions.End
                            }
                        }
                    }
                };
            }
        }

        //Attachment items gridview
        private sealed partial class AttachmentGridDataTemplate
        {
            /// <summary>
            /// Copied from the comment row's root when each row is built.
            /// </summary>
            internal TicketCommentPage root;

            /// <summary>
            /// Builds one attachment icon of a comment row from the page's icon template.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // A fresh DataTemplate for each icon; CreateContent builds one view, returned as
                // the object a Func<object> template expects.
                return root.CreateAttachmentIconTemplate().CreateContent();
            }
        }

        /// <summary>
        /// Icon of one attachment, 35 units tall, with its source bound to AttachmentFileLink
        /// through AttactmentIconsConverter: a .docx link gives doc_icon.png and a .jpg link the
        /// picture itself.
        /// </summary>
        private DataTemplate CreateAttachmentIconTemplate()
        {
            return new DataTemplate(() =>
            {
                var container = new StackLayout
                {
                    Padding = new Thickness(0),
                    HorizontalOptions = LayoutOptions.Fill,
                    Spacing = 0
                };

                var icon = new Image
                {
                    Margin = new Thickness(0),
                    Aspect = Aspect.AspectFit,
                    HeightRequest = 35,
                    HorizontalOptions = LayoutOptions.Center,
                    MinimumHeightRequest = 35,
                    VerticalOptions = LayoutOptions.Center
                };
                // The converter is looked up each time the template runs; if no resource has the
                // key, the binding gets no converter.
                icon.SetBinding(Image.SourceProperty, new Binding("AttachmentFileLink",
                    converter: FindResource("AttactmentIconsConverter") as IValueConverter));

                container.Children.Add(icon);
                return container;
            });
        }

        /// <summary>
        /// Looks in the page's resources, then the application's, and answers null when neither
        /// holds the key, unlike GetThemeColor, which throws.
        /// </summary>
        private object FindResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null
                && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
