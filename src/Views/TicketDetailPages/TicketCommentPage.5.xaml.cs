using System;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ImageCircle.Forms.Plugin.Abstractions;

namespace LanroTra.Views.TicketDetailPages
{
    public partial class TicketCommentPage : ContentPage
    {
        //Comment items gridview
        private sealed partial class CommentGridDataTemplate
        {
            /// <summary>
            /// Builds one comment row for the list. Each call returns a fresh ViewCell with fresh
            /// child views and handlers, so no view is shared between rows; all text, images and
            /// visibility come from bindings on the row's comment item.
            /// </summary>
            internal object LoadDataTemplate()
            {
                //Grid Comment Template
                var commentGridView = new Grid()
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
                    // Two grid rows, star then auto: the icon takes whatever height the label
                    // leaves, and the label keeps its natural height at the bottom.
                    var deleteIcon = new Image
                    {
                        HeightRequest = 50,
                        MinimumHeightRequest = 50,
                        HorizontalOptions = LayoutOptions.Center,
                        Source = "swipebtndelete",
                        VerticalOptions = LayoutOptions.Center
                    };
                    // Column 0, row 0 of the two-row grid; the label below goes into row 1 of the
                    // same column.
                    commentGridView.Children.Add(deleteIcon, 0, 0);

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
                    commentGridView.Children.Add(deleteIconLabel, 0, 1);
                }

                // Delete action. It shows only when the comment's IsCurrentLogin is true, so other
                // users' comments never expose delete.
                var swipeItemView1 = new SwipeItemView
                {
                    Content = commentGridView,
                };
                // The handler receives the SwipeItemView as sender and can read the comment's Id
                // from ClassId, because the item carries no command or parameter.
                swipeItemView1.SetBinding(ClassIdProperty, "Id");
                // Subscribed once per created cell. The handler lives on the page instance held in
                // root, so root must be set before this template is used.
                swipeItemView1.Invoked += root.removeComments_Button_Clicked;
                // Hides the action rather than disabling it; the swipe itself is also disabled by
                // the binding on the SwipeView below.
                swipeItemView1.SetBinding(IsVisibleProperty, "IsCurrentLogin");

                // Edit action, bound the same way as delete: Id goes to ClassId for the handler,
                // and visibility comes from IsCurrentLogin.
                var swipeItemView2 = new SwipeItemView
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
                                    // A 2-unit strip in the theme colour in the auto column. It
                                    // sets the white edit panel apart from the theme-coloured
                                    // delete panel next to it.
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
                                    // WidthRequest 100 matches the delete panel, so both actions
                                    // reveal the same width.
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
                                                // Same 50-unit icon height as the delete icon, so
                                                // the two actions line up.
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
                                                // Label in the theme colour on a white panel, the
                                                // reverse of the delete panel's white text on the
                                                // theme colour.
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
                // Same Id-to-ClassId rule as delete; the edit handler finds the comment through
                // the sender's ClassId.
                swipeItemView2.SetBinding(ClassIdProperty, "Id");
                swipeItemView2.Invoked += root.editCommentPopupopen_Button_Clicked;
                swipeItemView2.SetBinding(IsVisibleProperty, "IsCurrentLogin");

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
                // Square 65x65 with AspectFill, so the circle crop fills fully without stretching.
                avatarImage.SetBinding(Image.SourceProperty, "AvatarUrl");

                //Bind commenter name
                var commenterNameLabel = new Label
                {
                    Margin = new Thickness(0,-3,0,0),
                    FontAttributes=FontAttributes.Bold,
                    TextColor=Color.Black,
                    VerticalOptions=LayoutOptions.Start
                };
                // Margin -3 on top pulls the name up to line up with the avatar's top edge.
                commenterNameLabel.SetBinding(Label.TextProperty, "CommenterName");

                //Bind comment text
                var commentLabel = new Label
                {
                    FontSize=12,
                    LineBreakMode=LineBreakMode.TailTruncation,
                    MaxLines=2,
                    VerticalOptions=LayoutOptions.Start
                };
                // The comment is stored as HTML; the converter from application resources turns it
                // into plain text. MaxLines 2 with tail truncation keeps rows about the same
                // height.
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
                // Bound without a converter or format string, so the date shows as the value's
                // default string form.
                insertDateLabel.SetBinding(Label.TextProperty, "InsertDate");

                // The text is resolved once, when the row is built, by calling the markup
                // extension directly with a null service provider; a later language change does
                // not update it.
                var publicLabel = new Label
                {
                    Text=(string)((IMarkupExtension)new LanroTra.Localization.Localization
                    {
                        // Shown only for comments whose MakePublic is true.
                        Localizationkey = "admin.ticketapp.comment.public"
                    }).ProvideValue(null),
                    TextColor=(Color)Application.Current.Resources["ThemeColor"],
                    VerticalOptions=LayoutOptions.Start
                };
                // Eight thumbnails per row; the attachment template gets the same root so its
                // handlers reach the page.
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

                // Spans both columns at row 2. The grid declares only rows 0 and 1, so Grid adds
                // this row with default sizing.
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
                                // Nested layouts keep the row white, so the swipe panels show only
                                // when swiped.
                                Padding = 0,
                                BackgroundColor = Color.White,
                                HorizontalOptions = LayoutOptions.Fill,
                                VerticalOptions = LayoutOptions.Fill,
                                Children =
                                {
                                    new Grid
                                    {
                                        // The avatar's auto column sizes to 65 plus margin, and
                                        // the text stack takes the rest of the width.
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
                                                    // Centred vertically so short comments sit level
                                                    // with the avatar's middle.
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
                // Swiping works only on the user's own comments; this and the item visibility
                // bindings together keep other users' rows fixed.
                swipeView.SetBinding(IsEnabledProperty, "IsCurrentLogin");
                // Delete goes in first, then edit. The order in RightItems sets how the two panels
                // are placed when swiped.
                swipeView.RightItems.Add(swipeItemView1);
                swipeView.RightItems.Add(swipeItemView2);

                // A 2-unit theme-coloured line under each row acts as the separator, placed
                // outside the SwipeView so it stays still while the row is swiped.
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
    }
}
