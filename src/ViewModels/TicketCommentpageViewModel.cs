/*
 * Drives a ticket's comment page. When built, it loads the ticket's comments and its employee and
 * contact watchers. It lets the user add, edit and delete comments, attach files, and add or
 * remove employee watchers. Files follow two parallel flows, one for a new comment and one for the
 * edit popup. Each flow has a pending list of files picked on the device, a display list, and a
 * bound collection and height rebuilt from that display list. Saving uploads the pending files
 * first, sends the comment with the ids the upload returns, then reloads the comments.
 */
using System;
using System.Threading.Tasks;
using LanroTra.Services;
using LanroTra.Models;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Linq;
using Plugin.FilePicker;
using Plugin.Media;
using Plugin.FilePicker.Abstractions;
using Plugin.Permissions;
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;
using System.Collections.Generic;
using Xamarin.Essentials;
using System.Text.RegularExpressions;
using Rg.Plugins.Popup.Services;
using LanroTra.Views;
using LanroTra.Localization;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;

namespace LanroTra.ViewModels
{
    /// <summary>
    /// Each wrapper property below stores into its public m-prefixed field and then raises
    /// OnPropertyChanged from BindableObject with its own name. Bindings must use that exact name,
    /// including the lower-case ones such as collapseButtonStackLayOut.
    /// </summary>
    public class TicketCommentpageViewModel : BindableObject
    {
        /// <summary>
        /// The m-prefixed fields are public. Code that writes one directly changes the value
        /// without raising OnPropertyChanged, so a bound view keeps the old value; assign through
        /// the property instead.
        /// </summary>
        public ObservableCollection<TicketComment> mTicketCommentListCollection;
        public int mTicketId;
        public bool mIsBusy;
        public string mComment;
        /// <summary>
        /// IsRunning has no wrapper property and raises no change notice; within this class only
        /// addTicketComments reads or writes it.
        /// </summary>
        public bool IsRunning;
        public bool mMakePublic;
        public string mEditComment;
        public string mEditCommentAttachmentIds;
        public bool mEditMakePublic;
        public int mEditCommentId;
        public bool mEditCommentPopUpVisible;
        /// <summary>
        /// These four layout flags get only their starting values in this class: false for the
        /// watcher comment stack and the collapse button, true for the other two. No method here
        /// changes them later.
        /// </summary>
        public bool mwatcherCommentStackLayOut = false;
        public bool mcollapseWatcherButtonStackLayOut = true;
        public bool mcollapseButtonStackLayOut = false;
        public bool maddCommentStackLayOut = true;
        /// <summary>
        /// Row heights for the two attachment lists, kept at 50 per attachment. Three files in
        /// Attachments give ListHeight 150, and an emptied list gives 0.
        /// </summary>
        public int mListHeight;
        public int mListEditHeight;
        /// <summary>
        /// ObTicketFilesList shows the new comment's files and ObEditTicketFilesList the edit
        /// popup's. Both are replaced as a whole from Attachments or AttachmentsEdit rather than
        /// changed item by item.
        /// </summary>
        public ObservableCollection<SingleAttachmentItemViewModel> mObTicketFilesList;
        public ObservableCollection<SingleAttachmentItemViewModel> mObEditTicketFilesList;
        /// <summary>
        /// Both start true, and nothing in this class changes them after construction.
        /// </summary>
        public bool mWatcherContactNotFound = true;
        public bool mCommentWatcherContactListView = true;

        /// <summary>
        /// Replaced with a fresh collection on each successful load. The only in-place change is
        /// RemoveCommand removing one item.
        /// </summary>
        public ObservableCollection<TicketComment> TicketCommentListCollection
        {
            get { return mTicketCommentListCollection; }
            set
            {
                mTicketCommentListCollection = value;
                OnPropertyChanged("TicketCommentListCollection");
            }
        }

        /// <summary>
        /// Set once by the constructor; the commands read it for every comment, upload and watcher
        /// request.
        /// </summary>
        public int TicketId
        {
            get { return mTicketId; }
            set
            {
                mTicketId = value;
                OnPropertyChanged("TicketId");
            }
        }

        public bool IsBusy
        {
            get { return mIsBusy; }
            set
            {
                mIsBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// Text of the comment being written. AddCommand sends it, and a successful insert resets
        /// it to an empty string.
        /// </summary>
        public string Comment
        {
            get { return mComment; }
            set
            {
                mComment = value;
                OnPropertyChanged("Comment");
            }
        }

        /// <summary>
        /// Sent as makePublic=True or makePublic=False, the text of bool.ToString, and set back to
        /// false after a successful insert.
        /// </summary>
        public bool MakePublic
        {
            get { return mMakePublic; }
            set
            {
                mMakePublic = value;
                OnPropertyChanged("MakePublic");
            }
        }

        /// <summary>
        /// Plain text shown in the edit popup. EditCommand refuses to save when it is null or
        /// empty, and editTicketComments turns its line breaks into &lt;br&gt; before sending.
        /// </summary>
        public string EditComment
        {
            get { return mEditComment; }
            set
            {
                mEditComment = value;
                OnPropertyChanged("EditComment");
            }
        }

        /// <summary>
        /// Pipe-separated ids of the attachments the edited comment already has.
        /// DeleteSelectedEditAttachment drops an id from it after a server delete, and
        /// editTicketComments sends what is left as CommentAttachmentIds.
        /// </summary>
        public string EditCommentAttachmentIds
        {
            get { return mEditCommentAttachmentIds; }
            set
            {
                mEditCommentAttachmentIds = value;
                OnPropertyChanged("EditCommentAttachmentIds");
            }
        }

        public bool EditMakePublic
        {
            get { return mEditMakePublic; }
            set
            {
                mEditMakePublic = value;
                OnPropertyChanged("EditMakePublic");
            }
        }

        /// <summary>
        /// Id of the comment open in the edit popup. EditCommentCommand copies it from the
        /// TicketComment, and editTicketComments sends it as Id.
        /// </summary>
        public int EditCommentId
        {
            get { return mEditCommentId; }
            set
            {
                mEditCommentId = value;
                OnPropertyChanged("EditCommentId");
            }
        }

        /// <summary>
        /// Set true when EditCommentCommand opens the popup and false after an edit is saved. A
        /// failed save leaves it true.
        /// </summary>
        public bool EditCommentPopUpVisible
        {
            get { return mEditCommentPopUpVisible; }
            set
            {
                mEditCommentPopUpVisible = value;
                OnPropertyChanged("EditCommentPopUpVisible");
            }
        }

        public bool collapseWatcherButtonStackLayOut
        {
            get { return mcollapseWatcherButtonStackLayOut; }
            set
            {
                mcollapseWatcherButtonStackLayOut = value;
                OnPropertyChanged("collapseWatcherButtonStackLayOut");
            }
        }

        public bool watcherCommentStackLayOut
        {
            get { return mwatcherCommentStackLayOut; }
            set
            {
                mwatcherCommentStackLayOut = value;
                OnPropertyChanged("watcherCommentStackLayOut");
            }
        }

        public bool collapseButtonStackLayOut
        {
            get { return mcollapseButtonStackLayOut; }
            set
            {
                mcollapseButtonStackLayOut = value;
                OnPropertyChanged("collapseButtonStackLayOut");
            }
        }

        public bool addCommentStackLayOut
        {
            get { return maddCommentStackLayOut; }
            set
            {
                maddCommentStackLayOut = value;
                OnPropertyChanged("addCommentStackLayOut");
            }
        }

        public int ListHeight
        {
            get { return mListHeight; }
            set
            {
                mListHeight = value;
                OnPropertyChanged("ListHeight");
            }
        }

        public int ListEditHeight
        {
            get { return mListEditHeight; }
            set
            {
                mListEditHeight = value;
                OnPropertyChanged("ListEditHeight");
            }
        }

        public ObservableCollection<SingleAttachmentItemViewModel> ObTicketFilesList
        {
            get { return mObTicketFilesList; }
            set
            {
                mObTicketFilesList = value;
                OnPropertyChanged("ObTicketFilesList");
            }
        }

        public ObservableCollection<SingleAttachmentItemViewModel> ObEditTicketFilesList
        {
            get { return mObEditTicketFilesList; }
            set
            {
                mObEditTicketFilesList = value;
                OnPropertyChanged("ObEditTicketFilesList");
            }
        }

        /// <summary>
        /// Pending uploads for a new comment: files picked on this device that addTicketComments
        /// still has to send. Only the pick commands fill it and they never set Id, so entries keep
        /// 0.
        /// </summary>
        private List<Attachments> attachedFiles;

        /// <summary>
        /// Every row shown for a new comment. Each pick adds one entry here and one in
        /// attachedFiles, each with its own GetStream result, and the delete methods look both up
        /// by AttachmentName.
        /// </summary>
        private List<Attachments> Attachments;

        /// <summary>
        /// Pending uploads for the edit popup, reset to empty whenever EditCommentCommand opens a
        /// comment.
        /// </summary>
        private List<Attachments> attachedEditFiles;

        /// <summary>
        /// Every row shown in the edit popup: the comment's saved attachments, copied when the
        /// popup opens, plus any files picked since. Saved ones are expected to have Id above 0
        /// while picked ones keep 0, and DeleteSelectedEditAttachment branches on that.
        /// </summary>
        private List<Attachments> AttachmentsEdit;

        /// <summary>
        /// Filled from the employee watcher endpoint at construction and reloaded after each
        /// addWatcher or removeWatcher that gets a non-null reply.
        /// </summary>
        public ObservableCollection<SelectListItem> mCommentEmployeeWatcherList;

        public ObservableCollection<SelectListItem> CommentEmployeeWatcherList
        {
            get { return mCommentEmployeeWatcherList; }
            set
            {
                mCommentEmployeeWatcherList = value;
                OnPropertyChanged("CommentEmployeeWatcherList");
            }
        }

        /// <summary>
        /// An auto-property, unlike the other backing fields. Setting it directly raises no change
        /// notice, so assign CommentContactWatcherList instead.
        /// </summary>
        public ObservableCollection<SelectListItem> mCommentContactWatcherList { get; set; }

        public ObservableCollection<SelectListItem> CommentContactWatcherList
        {
            get { return mCommentContactWatcherList; }
            set
            {
                mCommentContactWatcherList = value;
                OnPropertyChanged("CommentContactWatcherList");
            }
        }

        public bool WatcherContactNotFound
        {
            get { return mWatcherContactNotFound; }
            set
            {
                mWatcherContactNotFound = value;
                OnPropertyChanged("WatcherContactNotFound");
            }
        }

        public bool CommentWatcherContactListView
        {
            get { return mCommentWatcherContactListView; }
            set
            {
                mCommentWatcherContactListView = value;
                OnPropertyChanged("CommentWatcherContactListView");
            }
        }

        /// <summary>
        /// The four attachment lists are created before anything else so the pick commands can
        /// append to them. The three loaders are async void, so the constructor returns before any
        /// response arrives. Each collection property is filled later, when its own request
        /// finishes, in no fixed order.
        /// </summary>
        public TicketCommentpageViewModel(int id)
        {
            TicketId = id;
            attachedFiles = new List<Attachments>();
            Attachments = new List<Attachments>();
            attachedEditFiles = new List<Attachments>();
            AttachmentsEdit = new List<Attachments>();
            getAllTicketComments(id);
            getAllCommentEmployeeWatchers(id);
            getAllCommentContactWatchers(id);
        }

        //************************//
        //------Command------------//
        //************************//

        public Command AddAttachmentCommand
        {
            // A new Command is built each time the property is read. It keeps nothing of its own;
            // everything it changes lives in this view model's lists.
            get
            {
                return new Command(async () =>
                {
                    // The action sheet returns the text of the chosen button. Close gives "Close",
                    // which matches no case, so nothing is picked. The case labels must stay
                    // identical to the button texts passed here.
                    string result = await Application.Current.MainPage.DisplayActionSheet("Ticket Attachment", "Close", null, "Document", "Camera" , "Photo & Video Library");
                    // Any exception from the picker, the permission calls or the stream reads ends
                    // in the empty catch below, and the user sees no message.
                    try
                    {
                        switch (result)
                        {
                            case "Document":
                                var singleFileData = await CrossFilePicker.Current.PickFile();
                                // The same file goes into two lists: attachedFiles is what
                                // addTicketComments uploads, and Attachments is what the list
                                // shows. Documents keep their own FileName, which the delete
                                // methods match on, so two picked files with the same name are
                                // told apart only by order.
                                attachedFiles.Add(new Attachments
                                {
                                    AttachmentName = singleFileData.FileName,
                                    AttachmentFileLink = singleFileData.FilePath,
                                    AttachmentStream = singleFileData.GetStream()
                                });

                                // Only the display entry sets IsDownloadable false and
                                // IsCurrentLogin true; the upload entry leaves both at their
                                // defaults.
                                Attachments.Add(new Attachments
                                {
                                    AttachmentName = singleFileData.FileName,
                                    AttachmentFileLink = singleFileData.FilePath,
                                    AttachmentStream = singleFileData.GetStream(),
                                    IsDownloadable=false,
                                    IsCurrentLogin=true
                                });
                                // Rebuilds ObTicketFilesList and ListHeight from Attachments so
                                // the new row appears.
                                await PickAndShowFile();
                                break;
                            case "Photo & Video Library":
                                // The Media plugin needs Initialize awaited before its gallery and
                                // camera calls, so each case that uses it awaits it first.
                                await CrossMedia.Current.Initialize();
                                // Storage permission is requested only when the current status is
                                // not Granted. The answer from that request replaces the status
                                // tested next.
                                var galleryStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                                if (galleryStatus != PermissionStatus.Granted)
                                {

                                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Storage });
                                    galleryStatus = results[Permission.Storage];

                                }
                              
                                if (galleryStatus == PermissionStatus.Granted)
                                {
                                    var photo = await CrossMedia.Current.PickPhotoAsync();
                                    // Gallery photos get a fresh GUID name ending in .jpg,
                                    // whatever the picked file's format, so two picks never share
                                    // the AttachmentName the delete methods match on.
                                    var ImageName = Guid.NewGuid().ToString() + ".jpg";

                                    attachedFiles.Add(new Attachments
                                    {
                                        AttachmentName = ImageName,
                                        AttachmentFileLink = photo.Path,
                                        AttachmentStream = photo.GetStream()
                                    });

                                    Attachments.Add(new Attachments
                                    {
                                        AttachmentName = ImageName,
                                        AttachmentFileLink = photo.Path,
                                        AttachmentStream = photo.GetStream(),
                                        IsDownloadable = false,
                                        IsCurrentLogin = true
                                    });
                                    // Shows the picked photo as a new row.
                                    await PickAndShowFile();
                                }
                                else
                                {
                                    // The settings screen opens only when the user presses "Open".
                                    if (await Application.Current.MainPage.DisplayAlert("Permissions Denied", "Unable To Open Photo & Video Library. open app setting?", "Open", "Cancel"))
                                        CrossPermissions.Current.OpenAppSettings();
                                }
                                break;
                            case "Camera":
                                await CrossMedia.Current.Initialize();

                                // Without camera hardware or photo support, the user is told so
                                // and the return leaves the lambda, skipping the permission
                                // requests.
                                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                                {
                                    await Application.Current.MainPage.DisplayAlert("No Camera", "No camera avaialble.", "OK");
                                    return;
                                }
                                // Both camera and storage must be granted. If either is missing,
                                // both are requested in one call, and the results for both replace
                                // the checked values.
                                var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                                var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);




                                if (cameraStatus != PermissionStatus.Granted || storageStatus != PermissionStatus.Granted)
                                {
                                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera, Permission.Storage });
                                    cameraStatus = results[Permission.Camera];
                                    storageStatus = results[Permission.Storage];
                                }
                                if (cameraStatus == PermissionStatus.Granted && storageStatus == PermissionStatus.Granted)
                                {
                                    // The photo is saved under the Sample directory with a GUID
                                    // name ending in .jpg. That name becomes AttachmentName for
                                    // both list entries.
                                    var name = Guid.NewGuid().ToString() + ".jpg";
                                    var photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                                    {
                                        Directory = "Sample",
                                        Name = name
                                    });
                                    attachedFiles.Add(new Attachments
                                    {
                                        AttachmentName = name,
                                        AttachmentFileLink = photo.Path,
                                        AttachmentStream = photo.GetStream()
                                    });

                                    Attachments.Add(new Attachments
                                    {
                                        AttachmentName = name,
                                        AttachmentFileLink = photo.Path,
                                        AttachmentStream = photo.GetStream(),
                                        IsDownloadable = false,
                                        IsCurrentLogin = true
                                    });
                                    // Shows the captured photo as a new row.
                                    await PickAndShowFile();
                                }
                                else
                                {
                                    // On denial the user may jump to the app settings; declining
                                    // leaves the lists unchanged.
                                    if (await Application.Current.MainPage.DisplayAlert("Permissions Denied", "Unable to take photos. open app setting?", "Open", "Cancel"))
                                        CrossPermissions.Current.OpenAppSettings();
                                }


                                break;
                        }
                    }
                    catch (Exception ex) { }
                });
            }
        }

        /// <summary>
        /// Same picker flow as AddAttachmentCommand, but every pick lands in attachedEditFiles and
        /// AttachmentsEdit and refreshes the edit popup's list. Files added here never reach a new
        /// comment, and files added for a new comment never reach the popup.
        /// </summary>
        public Command AddEditAttachmentCommand
        {
            get
            {
                return new Command(async () =>
                {
                    string result = await Application.Current.MainPage.DisplayActionSheet("Ticket Attachment", "Close", null, "Document", "Camera", "Photo & Video Library");
                    try
                    {
                        switch (result)
                        {
                            case "Document":
                                var singleFileData = await CrossFilePicker.Current.PickFile();

                                // As in the new-comment flow, attachedEditFiles gets the upload
                                // entry and AttachmentsEdit gets the display entry marked
                                // IsDownloadable false and IsCurrentLogin true.
                                attachedEditFiles.Add(new Attachments
                                {
                                    AttachmentName = singleFileData.FileName,
                                    AttachmentFileLink = singleFileData.FilePath,
                                    AttachmentStream = singleFileData.GetStream()
                                });

                                AttachmentsEdit.Add(new Attachments
                                {
                                    AttachmentName = singleFileData.FileName,
                                    AttachmentFileLink = singleFileData.FilePath,
                                    AttachmentStream = singleFileData.GetStream(),
                                    IsDownloadable = false,
                                    IsCurrentLogin = true
                                });
                                // Refreshes ObEditTicketFilesList and ListEditHeight so the new
                                // row appears in the popup.
                                await PickAndShowEditFile();
                                break;
                            case "Photo & Video Library":
                                await CrossMedia.Current.Initialize();
                                var galleryStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);
                               
                                if (galleryStatus != PermissionStatus.Granted)
                                {

                                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Storage });
                                    galleryStatus = results[Permission.Storage];

                                }

                                if (galleryStatus == PermissionStatus.Granted)
                                {
                                    var photo = await CrossMedia.Current.PickPhotoAsync();
                                    // A GUID name keeps this photo's AttachmentName distinct from
                                    // the other rows in the popup, which the local delete path
                                    // depends on.
                                    var ImageName = Guid.NewGuid().ToString() + ".jpg";

                                    attachedEditFiles.Add(new Attachments
                                    {
                                        AttachmentName = ImageName,
                                        AttachmentFileLink = photo.Path,
                                        AttachmentStream = photo.GetStream()
                                    });

                                    AttachmentsEdit.Add(new Attachments
                                    {
                                        AttachmentName = ImageName,
                                        AttachmentFileLink = photo.Path,
                                        AttachmentStream = photo.GetStream(),
                                        IsDownloadable = false,
                                        IsCurrentLogin = true
                                    });
                                    await PickAndShowEditFile();
                                }
                                else
                                {
                                    if (await Application.Current.MainPage.DisplayAlert("Permissions Denied", "Unable To Open Photo & Video Library. open app setting?", "Open", "Cancel"))
                                        CrossPermissions.Current.OpenAppSettings();
                                }
                                break;
                            case "Camera":
                                await CrossMedia.Current.Initialize();

                                // Same hardware check as the new-comment camera path; returning
                                // here leaves the edit lists as they were.
                                if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                                {
                                    await Application.Current.MainPage.DisplayAlert("No Camera", "No camera avaialble.", "OK");
                                    return;
                                }
                                var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                                var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Storage);

                                if (cameraStatus != PermissionStatus.Granted || storageStatus != PermissionStatus.Granted)
                                {
                                    var results = await CrossPermissions.Current.RequestPermissionsAsync(new[] { Permission.Camera, Permission.Storage });
                                    cameraStatus = results[Permission.Camera];
                                    storageStatus = results[Permission.Storage];
                                }

                                if (cameraStatus == PermissionStatus.Granted && storageStatus == PermissionStatus.Granted)
                                {
                                    var name = Guid.NewGuid().ToString() + ".jpg";
                                    // The captured file's Path becomes AttachmentFileLink, which
                                    // OpenImagePopup tests for an image ending before previewing.
                                    var photo = await CrossMedia.Current.TakePhotoAsync(new StoreCameraMediaOptions
                                    {
                                        Directory = "Sample",
                                        Name = name
                                    });

                                    attachedEditFiles.Add(new Attachments
                                    {
                                        AttachmentName = name,
                                        AttachmentFileLink = photo.Path,
                                        AttachmentStream = photo.GetStream()
                                    });

                                    AttachmentsEdit.Add(new Attachments
                                    {
                                        AttachmentName = name,
                                        AttachmentFileLink = photo.Path,
                                        AttachmentStream = photo.GetStream(),
                                        IsDownloadable = false,
                                        IsCurrentLogin = true
                                    });
                                    await PickAndShowEditFile();
                                }
                                else
                                {
                                    if (await Application.Current.MainPage.DisplayAlert("Permissions Denied", "Unable to take photos. open app setting?", "Open", "Cancel"))
                                        CrossPermissions.Current.OpenAppSettings();
                                }


                                break;
                        }
                    }
                    catch (Exception ex) { }
                });
            }
        }

        public Command<TicketComment> RemoveCommand
        {
            get
            {
                return new Command<TicketComment>((TicketComment comment) =>
                {
                    // The comment is removed from the list at once, before the server confirms the
                    // delete, so a failed delete still leaves it hidden until the next refresh.
                    TicketCommentListCollection.Remove(comment);
                    // removeTicketComments is async void and not awaited, so the command returns
                    // at once and the server's answer arrives later as a toast.
                    removeTicketComments(comment.Id);
                });
            }
        }

        public Command<TicketComment> EditCommentCommand
        {
            get
            {
                return new Command<TicketComment>(async (TicketComment comment) =>
                {
                    // For example, a saved comment "Line one<br />A &amp; B" opens in the popup as
                    // two lines, "Line one" and "A & B". editTicketComments later sends each line
                    // break back as <br>.
                    EditCommentId = comment.Id;
                    // Turns each "<br>" saved by editTicketComments back into a line break, strips
                    // the other tags and decodes the entities, so the editor shows plain text.
                    EditComment = System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(comment.Comment, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase), "<[^>]*>", string.Empty));
                    EditMakePublic = comment.MakePublic;
                    EditCommentPopUpVisible = true;
                    // The edit list is a copy of the comment's AttachmentModelList, so adding or
                    // removing files in the popup leaves that TicketComment as it is; files picked
                    // in an earlier, unsaved edit are not uploaded with this one.
                    AttachmentsEdit = comment.AttachmentModelList.ToList();
                    attachedEditFiles = new List<Attachments>();
                    // Builds ObEditTicketFilesList and ListEditHeight from the copied attachments;
                    // a comment with two saved files gives ListEditHeight 100.
                    await PickAndShowEditFile();
                    // The comment's stored id string becomes the starting set of kept ids.
                    // Deletions in the popup trim it, and editTicketComments sends it back.
                    EditCommentAttachmentIds = comment.CommentAttachmentIds;
                });
            }
        }

        public Command AddCommand
        {
            get
            {
                return new Command(() =>
                {
                    // Sends the current Comment and MakePublic for this ticket; a null Comment
                    // goes out as an empty string. addTicketComments is async void, so the command
                    // returns before the insert ends.
                    addTicketComments(TicketId, Comment, MakePublic);
                });
            }
        }

        public Command EditCommand
        {
            get
            {
                return new Command(() =>
                {
                    // A null or empty EditComment is not sent: the user gets a short localized
                    // alert and the popup stays open. Whitespace-only text passes this check.
                    if(!string.IsNullOrEmpty(EditComment))
                        editTicketComments(TicketId, EditCommentId, EditComment, EditMakePublic);
                    else
                        DependencyService.Get<Models.IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.comment.required"));

                });
            }
        }

        public Command RefreshCommand
        {
            // Reloads only the comments; the watcher lists keep what they had.
            get { return new Command(() => { getAllTicketComments(TicketId); }); }
         }

         /// <summary>
         /// Rebuilds the new-comment file list from scratch out of Attachments. Each row gets
         /// delete, download and preview callbacks and IsEdit set to true.
         /// </summary>
         private async Task PickAndShowFile()
         {
            // 50 per row, so four attachments give ListHeight 200.
            ListHeight = 50 * Attachments.Count;
            ObTicketFilesList = new ObservableCollection<SingleAttachmentItemViewModel>(Attachments.Select(ci => new SingleAttachmentItemViewModel(ci)
            {
                DeleteAttachment = new Action<Attachments>(async (a) => {
                    // Deletion runs only if the user picks the localized yes button; any other
                    // answer leaves the row.
                    if (await Application.Current.MainPage.DisplayAlert(Localization.Localization.GetString("admin.ticketapp.attachment.delete.confirmation.title"), Localization.Localization.GetString("admin.ticketapp.attachment.delete.confirmation"), Localization.Localization.GetString("admin.ticketapp.yes"), Localization.Localization.GetString("admin.ticketapp.no")))
                    {
                        await DeleteSelectedAttachment(a);
                    }
                }),
                DownloadAttachment = new Action<Attachments>(async (a) => {
                    try
                    {
                        // Daolnwod must hold an absolute URI. A missing or malformed value makes
                        // System.Uri throw, and that exception, like one from Launcher.OpenAsync,
                        // is shown as a long toast instead of leaving the callback.
                        var uri = new System.Uri(a.Daolnwod);
                        await Launcher.OpenAsync(uri);
                    }
                    catch (Exception ex)
                    {
                        // IMessage is resolved through DependencyService on each call, so a
                        // platform implementation must be registered for this toast to appear.
                        DependencyService.Get<Models.IMessage>().LongAlert(ex.Message);
                    }
                }),
                ImagePreview = new Action<Attachments>(async (a) => {
                    // Preview goes through OpenImagePopup, which ignores links that do not end in
                    // an image extension.
                    await OpenImagePopup(a);
                }),
                IsEdit = true
            }).ToList());
           
         }

        /// <summary>
        /// Same row building as PickAndShowFile but over AttachmentsEdit. Deletes go to
        /// DeleteSelectedEditAttachment, so they also update EditCommentAttachmentIds.
        /// </summary>
        private async Task PickAndShowEditFile()
        {
            // For example, a comment with one saved file and two new picks gives ListEditHeight
            // 150.
            ListEditHeight = 50 * AttachmentsEdit.Count;
            ObEditTicketFilesList = new ObservableCollection<SingleAttachmentItemViewModel>(AttachmentsEdit.Select(ci => new SingleAttachmentItemViewModel(ci)
            {
                DeleteAttachment = new Action<Attachments>(async (a) => {
                    if (await Application.Current.MainPage.DisplayAlert(Localization.Localization.GetString("admin.ticketapp.attachment.delete.confirmation.title"), Localization.Localization.GetString("admin.ticketapp.attachment.delete.confirmation"), Localization.Localization.GetString("admin.ticketapp.yes"), Localization.Localization.GetString("admin.ticketapp.no")))
                    {
                        await DeleteSelectedEditAttachment(a);
                    }
                }),
                DownloadAttachment = new Action<Attachments>(async (a) => {
                    try
                    {
                        var uri = new System.Uri(a.Daolnwod);
                        await Launcher.OpenAsync(uri);
                    }
                    catch (Exception ex)
                    {
                        DependencyService.Get<Models.IMessage>().LongAlert(ex.Message);
                    }
                }),
                ImagePreview = new Action<Attachments>(async (a) => {
                    await OpenImagePopup(a);
                }),
                IsEdit = true
            }).ToList());

        }

        /// <summary>
        /// Id above 0 marks an attachment already on the server, which is deleted there. Picked
        /// files keep Id 0 and are only removed from the local lists.
        /// </summary>
        public async System.Threading.Tasks.Task DeleteSelectedAttachment(Attachments attachment)
        {
            if (attachment.Id > 0)
            {
                var client = new RestClient<BaseModel>();
                // The server delete goes out first. The local list changes only if both the
                // request and the server's own Success flag report success.
                var result = await client.Get(string.Format("{0}/ixteVio_api/common/AppDeleteAttachment/?Id={1}", Application.Current.Properties["host"].ToString(), attachment.Id));

                // result.Success reports the request itself, and result.Data.Success reports the
                // server's answer. Either way the user sees a long toast: the server's Message, or
                // the request's Description if the request failed.
                if (result.Success)
                {
                    if (result.Data.Success)
                    {
                        DependencyService.Get<Models.IMessage>().LongAlert(result.Data.Message);
                        // The presence test matches on Id, but the entry removed is the first one
                        // whose AttachmentName matches.
                        if (Attachments.Where(x => x.Id == attachment.Id).Any())
                        {
                            var deleteDocu = Attachments.Where(x => x.AttachmentName == attachment.AttachmentName).FirstOrDefault();
                            Attachments.Remove(deleteDocu);
                          
                        }
                    }
                    else
                    {
                        DependencyService.Get<Models.IMessage>().LongAlert(result.Data.Message);
                    }
                }
                else
                {
                    DependencyService.Get<Models.IMessage>().LongAlert(result.Description);
                }
            }
            else
            {
                // Local files leave both lists, matched by AttachmentName. With duplicate names,
                // only the first match in each list goes.
                if (attachedFiles.Where(x => x.AttachmentName == attachment.AttachmentName).Any())
                {
                    var deleteBatch = attachedFiles.Where(x => x.AttachmentName == attachment.AttachmentName).FirstOrDefault();
                    attachedFiles.Remove(deleteBatch);
                }
                if (Attachments.Where(x => x.AttachmentName == attachment.AttachmentName).Any())
                {
                    var deleteDocu = Attachments.Where(x => x.AttachmentName == attachment.AttachmentName).FirstOrDefault();
                    Attachments.Remove(deleteDocu);
                    
                }
                // Recomputed after removal: going from three rows to two moves ListHeight from 150
                // to 100.
                ListHeight = 50 * Attachments.Count;
                // Rows are rebuilt with the same callbacks PickAndShowFile gives, so the remaining
                // rows can still be deleted, opened and previewed.
                ObTicketFilesList = new ObservableCollection<SingleAttachmentItemViewModel>(Attachments.Select(ci => new SingleAttachmentItemViewModel(ci)
                {
                    DeleteAttachment = new Action<Attachments>(async (a) => {
                        if (await Application.Current.MainPage.DisplayAlert(Localization.Localization.GetString("admin.ticketapp.attachment.delete.confirmation.title"), Localization.Localization.GetString("admin.ticketapp.attachment.delete.confirmation"), Localization.Localization.GetString("admin.ticketapp.yes"), Localization.Localization.GetString("admin.ticketapp.no")))
                        {
                            await DeleteSelectedAttachment(a);
                        }
                    }),
                    DownloadAttachment = new Action<Attachments>(async (a) => {
                        try
                        {
                            var uri = new System.Uri(a.Daolnwod);
                            await Launcher.OpenAsync(uri);
                        }
                        catch (Exception ex)
                        {
                            DependencyService.Get<Models.IMessage>().LongAlert(ex.Message);
                        }
                    }),
                    ImagePreview = new Action<Attachments>(async (a) => {
                        await OpenImagePopup(a);
                    }),
                    IsEdit = true
                }).ToList());
            }
        }

        /// <summary>
        /// Edit-popup counterpart of DeleteSelectedAttachment. Saved attachments are deleted on the
        /// server and also dropped from EditCommentAttachmentIds; picked ones are only removed from
        /// attachedEditFiles and AttachmentsEdit.
        /// </summary>
        public async Task DeleteSelectedEditAttachment(Attachments attachment)
        {
            if (attachment.Id > 0)
            {
                var client = new RestClient<BaseModel>();
                // The same endpoint as DeleteSelectedAttachment deletes the attachment by id
                // before anything local changes.
                var result = await client.Get(string.Format("{0}/ixteVio_api/common/AppDeleteAttachment/?Id={1}", Application.Current.Properties["host"].ToString(), attachment.Id));

                if (result.Success)
                {
                    if (result.Data.Success)
                    {
                        DependencyService.Get<Models.IMessage>().LongAlert(result.Data.Message);
                        // Splits on '|', drops every entry equal to the deleted id's text and
                        // joins the rest. Deleting id 9 turns "4|9|12" into "4|12", and deleting 9
                        // from "9" leaves an empty string, which editTicketComments then sends as
                        // is.
                        EditCommentAttachmentIds = string.Join("|", EditCommentAttachmentIds.Split('|').Where(x => x != attachment.Id.ToString()));
                        // After a successful server delete, its id leaves the kept ids and the edit
                        // list is rebuilt here. Unlike DeleteSelectedAttachment, that makes the row
                        // disappear at once.
                        if (AttachmentsEdit.Where(x => x.Id == attachment.Id).Any())
                        {
                            // The entry removed is found by AttachmentName after the presence test
                            // by Id; the popup list and its height are then rebuilt from what is
                            // left.
                            var deleteDocu = AttachmentsEdit.Where(x => x.AttachmentName == attachment.AttachmentName).FirstOrDefault();
                            AttachmentsEdit.Remove(deleteDocu);
                            ListEditHeight = 50 * AttachmentsEdit.Count;
                            ObEditTicketFilesList = new ObservableCollection<SingleAttachmentItemViewModel>(AttachmentsEdit.Select(ci => new SingleAttachmentItemViewModel(ci)
                            {
                                DeleteAttachment = new Action<Attachments>(async (a) => {
                                    if (await Application.Current.MainPage.DisplayAlert(Localization.Localization.GetString("admin.ticketapp.attachment.delete.confirmation.title"), Localization.Localization.GetString("admin.ticketapp.attachment.delete.confirmation"), Localization.Localization.GetString("admin.ticketapp.yes"), Localization.Localization.GetString("admin.ticketapp.no")))
                                    {
                                        await DeleteSelectedEditAttachment(a);
                                    }
                                }),
                                DownloadAttachment = new Action<Attachments>(async (a) => {
                                    try
                                    {
                                        var uri = new System.Uri(a.Daolnwod);
                                        await Launcher.OpenAsync(uri);
                                    }
                                    catch (Exception ex)
                                    {
                                        DependencyService.Get<Models.IMessage>().LongAlert(ex.Message);
                                    }
                                }),
                                ImagePreview = new Action<Attachments>(async (a) => {
                                    await OpenImagePopup(a);
                                }),
                                IsEdit = true
                            }).ToList());
                        }
                    }
                    else
                    {
                        // On a server refusal or a failed request, the kept ids and the edit list
                        // stay as they were.
                        DependencyService.Get<Models.IMessage>().LongAlert(result.Data.Message);
                    }
                }
                else
                {
                    DependencyService.Get<Models.IMessage>().LongAlert(result.Description);
                }
            }
            else
            {
                // A picked file was never part of EditCommentAttachmentIds, so only the two local
                // lists change here.
                if (attachedEditFiles.Where(x => x.AttachmentName == attachment.AttachmentName).Any())
                {
                    var deleteBatch = attachedEditFiles.Where(x => x.AttachmentName == attachment.AttachmentName).FirstOrDefault();
                    attachedEditFiles.Remove(deleteBatch);
                }
                if (AttachmentsEdit.Where(x => x.AttachmentName == attachment.AttachmentName).Any())
                {
                    var deleteDocu = AttachmentsEdit.Where(x => x.AttachmentName == attachment.AttachmentName).FirstOrDefault();
                    AttachmentsEdit.Remove(deleteDocu);
                }
                // Rebuilt on every local removal, so the row disappears at once; with one row
                // left, ListEditHeight becomes 50.
                ListEditHeight = 50 * AttachmentsEdit.Count;
                ObEditTicketFilesList = new ObservableCollection<SingleAttachmentItemViewModel>(AttachmentsEdit.Select(ci => new SingleAttachmentItemViewModel(ci)
                {
                    DeleteAttachment = new Action<Attachments>(async (a) => {
                        if (await Application.Current.MainPage.DisplayAlert(Localization.Localization.GetString("admin.ticketapp.attachment.delete.confirmation.title"), Localization.Localization.GetString("admin.ticketapp.attachment.delete.confirmation"), Localization.Localization.GetString("admin.ticketapp.yes"), Localization.Localization.GetString("admin.ticketapp.no")))
                        {
                            await DeleteSelectedEditAttachment(a);
                        }
                    }),
                    DownloadAttachment = new Action<Attachments>(async (a) => {
                        try
                        {
                            var uri = new System.Uri(a.Daolnwod);
                            await Launcher.OpenAsync(uri);
                        }
                        catch (Exception ex)
                        {
                            DependencyService.Get<Models.IMessage>().LongAlert(ex.Message);
                        }
                    }),
                    ImagePreview = new Action<Attachments>(async (a) => {
                        await OpenImagePopup(a);
                    }),
                    IsEdit = true
                }).ToList());
            }
        }

        /// <summary>
        /// Only links ending in png, jpeg or jpg, in that exact letter case, open the popup. Any
        /// other link returns without showing anything.
        /// </summary>
        public async Task OpenImagePopup(Attachments a)
        {
            if (a.AttachmentFileLink.EndsWith("png") || a.AttachmentFileLink.EndsWith("jpeg") || a.AttachmentFileLink.EndsWith("jpg"))
            {
                var popup = new ImageViewPopup(a.AttachmentFileLink);
                // The link is handed to ImageViewPopup as given, and the popup is pushed with
                // animation.
                await PopupNavigation.Instance.PushAsync(popup, true);
            }
        }

        /// <summary>
        /// async void, so callers cannot wait for it. Commands that call it after a save go on at
        /// once, and the list updates whenever the response lands.
        /// </summary>
        public async void getAllTicketComments(int id)
        {
            var client = new RestClient<TicketCommentsModel>();
            // entityId carries the ticket id; the response's Data wraps the list in its own Data
            // property.
            var url = Application.Current.Properties["host"].ToString() + "ixteVio_api/Ticket/CommentList/?entityId=" + id.ToString();
            var response = await client.Get(url);
            // response.Data is read without checking it; if response is null this throws.
            var result = response.Data;
            // When the response carries no data, the user gets the localized server-error alert
            // and the current list stays as it was.
            if (result != null)
            {
                TicketCommentListCollection = new System.Collections.ObjectModel.ObservableCollection<TicketComment>(
                  result.Data);
                
            }
            else
            {
                DependencyService.Get<Models.IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.server.error"));
            }
        }

        /// <summary>
        /// Deletes one comment by id and does not reload the list, because RemoveCommand has
        /// already taken the comment out. The user sees the server's Message, or a localized alert
        /// when no data came back.
        /// </summary>
        public async void removeTicketComments(int id)
        {
            var client = new RestClient<BaseModel>();
            var url = Application.Current.Properties["host"].ToString() + "ixteVio_api/Ticket/DeleteTicketComment/?Id=" + id.ToString();
            var response = await client.Get(url);
            var result = response.Data;
            if (result != null)
            {
                DependencyService.Get<Models.IMessage>().LongAlert(result.Message);

            }
            else
            {
                DependencyService.Get<Models.IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.comment.delete"));
            }
        }

        /// <summary>
        /// Posts a new comment for ticket id, first uploading any pending files so their ids can go
        /// with it.
        /// </summary>
        public async void addTicketComments(int id, string comments, bool makePublic)
        {

            // IsRunning blocks a second tap while a post is in flight. It is reset on each path
            // that reaches the server's reply, and when the upload fails.
            if (!IsRunning)
            {
                // IsBusy is cleared once, at the end of this block, after whichever branch ran.
                IsBusy = true;
                IsRunning = true;

                // With files waiting, the comment is only inserted after they upload. If the
                // upload fails, nothing is posted and a message says so; the text and files stay.
                if (attachedFiles.Count > 0)
                {
                    var commonServices = new CommonServices();
                    // The upload is tagged with TicketId and "Ticket"; AddCommand passes TicketId
                    // as id, so both name the same ticket.
                    var result = await commonServices.UploadAttachment(attachedFiles, TicketId, "Ticket");

                    // Both the request and the server's answer must report success before the
                    // comment is inserted.
                    if (result.Success && result.Data.Success)
                    {
                        // The pending and shown files are cleared as soon as the upload succeeds,
                        // before the insert request goes out. A later insert failure therefore
                        // leaves the form with its text but no listed files.
                        attachedFiles = new List<Attachments>();
                        Attachments = new List<Attachments>();
                        ObTicketFilesList = new ObservableCollection<SingleAttachmentItemViewModel>();
                        ListHeight = 0;

                        var client = new RestClient<BaseModel>();
                        // The text is escaped with Uri.EscapeDataString, so "a & b" travels as
                        // "a%20%26%20b", and null becomes an empty string. CommentAttachmentIds
                        // carries result.Data.other unchanged.
                        var url = Application.Current.Properties["host"].ToString() + "ixteVio_api/Ticket/InsertTicketComment/?entityId="
                            + id.ToString() + "&comment=" + Uri.EscapeDataString(comments ?? string.Empty) + "&makePublic="
                            + makePublic.ToString() + "&CommentAttachmentIds=" + result.Data.other;
                        var commentResponse = await client.Get(url);
                        var commentAnswer = commentResponse.Data;
                        // Any non-null Data counts as success, whatever its own Success flag: the
                        // form is reset, the server's Message is shown as a long toast and the
                        // comments are reloaded.
                        if (commentAnswer != null)
                        {
                            IsRunning = false;
                            Comment = string.Empty;
                            MakePublic = false;
                            DependencyService.Get<Models.IMessage>().LongAlert(commentAnswer.Message);
                            getAllTicketComments(id);

                        }
                        else
                        {
                            IsRunning = false;
                            DependencyService.Get<Models.IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.comment.add"));
                        }
                    }
                    else
                    {
                        IsRunning = false;
                        DependencyService.Get<Models.IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.comment.add"));
                    }
                }
                else
                {
                    // Without pending files the comment is inserted directly, with no
                    // CommentAttachmentIds parameter.
                    var client = new RestClient<BaseModel>();
                    var url = Application.Current.Properties["host"].ToString() + "ixteVio_api/Ticket/InsertTicketComment/?entityId="
                        + id.ToString() + "&comment=" + Uri.EscapeDataString(comments ?? string.Empty) + "&makePublic="
                        + makePublic.ToString();
                    var response = await client.Get(url);
                    var result = response.Data;
                    if (result != null)
                    {
                        IsRunning = false;
                        Comment = string.Empty;
                        MakePublic = false;
                        DependencyService.Get<Models.IMessage>().LongAlert(result.Message);
                        getAllTicketComments(id);

                    }
                    else
                    {
                        IsRunning = false;
                        DependencyService.Get<Models.IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.comment.add"));
                    }
                }

                // Reached after whichever branch ran, so the busy flag clears on both success and
                // failure replies.
                IsBusy = false;
            }
        }

        /// <summary>
        /// Saves the popup's edit. It uploads any newly picked files, then sends the text,
        /// visibility, comment id and the attachment ids to keep. On success it closes the popup
        /// and reloads.
        /// </summary>
        public async void editTicketComments(int id, int commentId, string comments, bool makePublic)
        {
            try
            {
                // The whole body runs inside try, so any exception clears IsBusy and shows its
                // message as a short toast.
                IsBusy = true;
                // Same order as adding: upload the new files first, then save the comment with
                // their ids. A failed upload does not save the edit and says so.
                if (attachedEditFiles.Count > 0)
                {
                    var commonServices = new CommonServices();
                    // New files are uploaded under the ticket, not the comment; the ids sent below
                    // are what tie them to the comment.
                    var result = await commonServices.UploadAttachment(attachedEditFiles, TicketId, "Ticket");

                    if (result.Success && result.Data.Success)
                    {
                        // Edit lists are emptied once the upload succeeds, before the edit request
                        // is sent.
                        attachedEditFiles = new List<Attachments>();
                        AttachmentsEdit = new List<Attachments>();
                        ObEditTicketFilesList = new ObservableCollection<SingleAttachmentItemViewModel>();
                        ListEditHeight = 0;

                        var client = new RestClient<BaseModel>();

                        // Line breaks become <br> before escaping, the form EditCommentCommand
                        // turns back into lines: "a", newline, "b" becomes "a<br>b" and then
                        // "a%3Cbr%3Eb".
                        comments = comments.Replace("\n", "<br>");
                        comments = Uri.EscapeDataString(comments);

                        // Kept ids and new ids are joined with '|'. With kept ids "4|12" the value
                        // is "4|12|" followed by result.Data.other; with none kept it is
                        // result.Data.other alone.
                        var url = Application.Current.Properties["host"].ToString()
                            + "ixteVio_api/Ticket/EditCommentPopup/?Comment=" + comments + "&MakePublic="
                            + makePublic.ToString() + "&Id=" + commentId.ToString() + "&CommentAttachmentIds=" + (string.IsNullOrEmpty(EditCommentAttachmentIds) ? ""
                            : EditCommentAttachmentIds +  "|") + result.Data.other;  
                        
                        var commentResponse = await client.Get(url);
                        var commentAnswer = commentResponse.Data;
                        // Non-null Data counts as saved: the edit fields reset, the server's
                        // Message shows, the popup closes and the comments reload.
                        if (commentAnswer != null)
                        {
                            EditComment = string.Empty;
                            EditMakePublic = false;
                            DependencyService.Get<Models.IMessage>().ShortAlert(commentAnswer.Message);
                            EditCommentPopUpVisible = false;
                            getAllTicketComments(id);

                        }
                        else
                        {
                            DependencyService.Get<Models.IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.comment.edit"));
                        }
                    }
                    else
                    {
                        DependencyService.Get<Models.IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.comment.edit"));
                    }
                }
                else
                {
                    // Without new files, only the kept ids go back, possibly trimmed by deletes in
                    // the popup, or an empty value when it is null or empty.
                    var client = new RestClient<BaseModel>();

                    comments = comments.Replace("\n", "<br>");
                    comments = Uri.EscapeDataString(comments);

                    var url = Application.Current.Properties["host"].ToString()
                        + "ixteVio_api/Ticket/EditCommentPopup/?Comment=" + comments + "&MakePublic="
                        + makePublic.ToString() + "&Id=" + commentId.ToString() + "&CommentAttachmentIds=" + EditCommentAttachmentIds;
                    var response = await client.Get(url);
                    var result = response.Data;
                    if (result != null)
                    {
                        EditComment = string.Empty;
                        EditMakePublic = false;
                        DependencyService.Get<Models.IMessage>().ShortAlert(result.Message);
                        EditCommentPopUpVisible = false;
                        getAllTicketComments(id);

                    }
                    else
                    {
                        DependencyService.Get<Models.IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.comment.edit"));
                    }
                }
                // Cleared here on the normal path; the catch below clears it when an exception
                // occurs.
                IsBusy = false;
            }
            catch(Exception ex)
            {
                IsBusy = false;
                DependencyService.Get<Models.IMessage>().ShortAlert(ex.Message);
            }


        }

        //************************//
        //------Command------------//
        //************************//

        public Command<SelectListItem> AddWatcherCommand
        {
            get
            {
                return new Command<SelectListItem>((SelectListItem Watcher) =>
                {
                    // Watcher.Value must hold an integer id, since int.Parse throws on anything
                    // else. The ticket comes from TicketId.
                    addWatcher(int.Parse(Watcher.Value), TicketId);
                });
            }
        }

        public Command<string> RemoveWatcherCommand
        {
            get
            {
                return new Command<string>((string Value) =>
                {
                    // The value goes into the URL as given, with no parsing or escaping.
                    removeWatcher(Value, TicketId);
                });
            }
        }

        /// <summary>
        /// Adds an employee watcher and, on any non-null reply, reloads the employee watcher list;
        /// the contact watcher list is not reloaded.
        /// </summary>
        public async void addWatcher(int watcherId, int ticketId)
        {
            var client = new RestClient<BaseModel>();
            var url = Application.Current.Properties["host"].ToString() + "ixteVio_api/Ticket/InsertEmployeeWatcher/?employeeWatcherId="
                + watcherId.ToString() + "&cwEntityId=" + ticketId.ToString();
            var response = await client.Get(url);
            var result = response.Data;
            if (result != null)
            {
                DependencyService.Get<Models.IMessage>().LongAlert(result.Message);
                getAllCommentEmployeeWatchers(ticketId);

            }
            else
            {
                DependencyService.Get<Models.IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.watcher.insert"));
            }
        }

        /// <summary>
        /// Removes an employee watcher, then reloads the same list on a non-null reply. A null
        /// reply gives the localized delete-failure alert.
        /// </summary>
        public async void removeWatcher(string watcherId, int ticketId)
        {
            var client = new RestClient<BaseModel>();
            var url = Application.Current.Properties["host"].ToString() + "ixteVio_api/Ticket/DeleteEmployeeWatcher/?employeeWatcherId="
                + watcherId + "&entityId=" + ticketId.ToString();
            var response = await client.Get(url);
            var result = response.Data;
            if (result != null)
            {
                DependencyService.Get<Models.IMessage>().LongAlert(result.Message);
                getAllCommentEmployeeWatchers(ticketId);

            }
            else
            {
                DependencyService.Get<Models.IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.watcher.delete"));
            }
        }

        /// <summary>
        /// Errors are swallowed by the empty catch.
        /// </summary>
        public async void getAllCommentEmployeeWatchers(int ticketId)
        {
            try
            {
                var url = Application.Current.Properties["host"].ToString() + "ixteVio_api/Ticket/GetTicketCommentGenericEmployeeWatcher/?ticketId="
                    + ticketId.ToString();
                var client = new RestClient<WatcherListModel>();
                var response = await client.Get(url);
                var result = response.Data;
                if (result != null)
                {
                    // result.Item supplies the new list; the collection is replaced, not merged.
                    CommentEmployeeWatcherList = new ObservableCollection<SelectListItem>(result.Item);

                }
                else
                {
                    DependencyService.Get<Models.IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.server.error"));
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Loads contact watchers through a CompanyProductServiceList response. It tests
        /// result.Success instead of a null check, shows no message when that is false, and sends
        /// any exception to the empty catch. On failure, CommentContactWatcherList keeps its
        /// previous value, which is null at construction.
        /// </summary>
        public async void getAllCommentContactWatchers(int ticketId)
        {
            try
            {
                var url = Application.Current.Properties["host"].ToString() + "ixteVio_api/Ticket/GetTicketCommentGenericContactWatcher/?ticketId="
                    + ticketId.ToString();
                var client = new RestClient<CompanyProductServiceList>();
                var response = await client.Get(url);
                var result = response.Data;
                if (result.Success)
                {
                    CommentContactWatcherList = new ObservableCollection<SelectListItem>(result.Item);

                }
            }
            catch(Exception ex)
            {

            }
        }
    }
}
