/*
 * Backs a ticket's attachment screen. It fetches the ticket's attachment list from the server and
 * wraps each entry in a SingleAttachmentItemViewModel with delete, open and preview callbacks,
 * then exposes the result through ObTicketFilesList and ListHeight. AddAttachmentCommand lets the
 * user pick a document, pick a library photo or take a new camera photo, and queues the file in
 * attachedFiles. PickAndShowFile then uploads that queue. A successful upload or delete ends with
 * GetAllAttachments, so the server's list replaces what was shown. Failures the code checks for
 * are reported as toast messages through the IMessage dependency service.
 */
using LanroTra.Localization;
using LanroTra.Models;
using LanroTra.Services;
using LanroTra.Views;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using PermissionStatus = Plugin.Permissions.Abstractions.PermissionStatus;

namespace LanroTra.ViewModels
{
    public class TicketDetailpageViewModel : BindableObject
    {
        // datatypes
        public int mTicketId=0;

        public bool mIsBusy;

        public int mListHeight;

        public ObservableCollection<SingleAttachmentItemViewModel> mObTicketFilesList;

        /// <summary>
        /// Queue of picked files not yet uploaded. PickAndShowFile sends the whole queue and swaps
        /// in a new empty list only after a successful upload, so after a failed upload the earlier
        /// files are sent again with the next pick.
        /// </summary>
        private List<Attachments> attachedFiles;

        /// <summary>
        /// Local list of attachments. Picks append to it, but GetAllAttachments replaces it
        /// wholesale with the server's list, which discards the local entries.
        /// </summary>
        private List<Attachments> Attachments;

        /// <summary>
        /// Every fetch, upload and delete in this class uses this id. Setting it raises a change
        /// notification but does not start a new fetch.
        /// </summary>
        public int TicketId
        {
            get
            {
                return mTicketId;
            }

            set
            {
                mTicketId = value;
                this.OnPropertyChanged("TicketId");
            }
        }

        /// <summary>
        /// Set to true only while PickAndShowFile uploads. It is set back to false on both its
        /// normal path and its exception path.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return mIsBusy;
            }

            set
            {
                mIsBusy = value;
                this.OnPropertyChanged("IsBusy");
            }
        }

        /// <summary>
        /// Set by GetAllAttachments to 50 per attachment, so 4 attachments give a height of 200.
        /// </summary>
        public int ListHeight
        {
            get
            {
                return mListHeight;
            }

            set
            {
                mListHeight = value;
                this.OnPropertyChanged("ListHeight");
            }
        }

        public ObservableCollection<SingleAttachmentItemViewModel> ObTicketFilesList
        {
            get { return mObTicketFilesList; }
            set
            {
                mObTicketFilesList = value;
                this.OnPropertyChanged("ObTicketFilesList");
            }
        }
        // constructor 
        public TicketDetailpageViewModel(int id)
        {
            TicketId=id;
            // Both lists exist before the fetch starts, so a pick made while the first fetch is
            // still pending has lists to append to.
            this.attachedFiles = new List<Attachments>();
            this.Attachments = new List<Attachments>();
            // The constructor cannot await, so the first fetch runs without being awaited.
            // ObTicketFilesList stays null until it completes; a failed fetch shows its reason as a toast.
            GetAllAttachments(TicketId).ConfigureAwait(true);
        }

        //Commands
        public Command AddAttachmentCommand => new Command(async () =>
        {
            // DisplayActionSheet returns the text of the tapped button, so the branches below
            // compare against these literal labels. Choosing Close matches no branch, and the
            // command then does nothing.
            var action = await Application.Current.MainPage.DisplayActionSheet("Ticket Attachment", "Close", null, "Document", "Camera", "Photo & Video Library");
            try
            {
                if(action == "Document")
                        {
                        // If the picker is cancelled, filedata is null and nothing gets queued.
                        var filedata = await CrossFilePicker.Current.PickFile();
                        if (filedata == null) return;
                        // The queued copy carries only name, path and stream. The local copy also
                        // sets IsDownloadable to false and IsCurrentLogin to true.
                        this.attachedFiles.Add(
                            new Attachments
                            {
                                AttachmentName = filedata.FileName,
                                AttachmentFileLink = filedata.FilePath,
                                AttachmentStream = filedata.GetStream()
                            });
                        this.Attachments.Add(
                          new Attachments
                          {
                              AttachmentName = filedata.FileName,
                              AttachmentFileLink = filedata.FilePath,
                              AttachmentStream = filedata.GetStream(),
                              IsDownloadable = false,
                              IsCurrentLogin = true
                          });
                        // Uploads everything queued so far, not just the file picked now.
                        await PickAndShowFile();
                
                }
                else if (action == "Photo & Video Library")
                        {
                   
                    // The media plugin is initialized before its pick or camera calls are made.
                    await CrossMedia.Current.Initialize();

                    var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Photos);

                    // The user is asked only when permission is not already granted. The request
                    // result replaces the checked status, and a status that is still not granted
                    // leads to the settings prompt below.
                    if (cameraStatus != PermissionStatus.Granted)
                    {
                        var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Photos);
                        cameraStatus = results[Permission.Photos];
                    }

                    if (cameraStatus == PermissionStatus.Granted)
                    {
                        MediaFile file = await CrossMedia.Current.PickPhotoAsync();
                        if (file == null) return;
                        // Library photos get a random GUID name ending in .jpg, whatever type the
                        // picked file has.
                        string name = Guid.NewGuid().ToString() + ".jpg";
                        this.attachedFiles.Add(
                        new Attachments
                        {
                            AttachmentName = name,
                            AttachmentFileLink = file.Path,
                            AttachmentStream = file.GetStream()
                        });
                        this.Attachments.Add(
                          new Attachments
                          {
                              AttachmentName = name,
                              AttachmentFileLink = file.Path,
                              AttachmentStream = file.GetStream(),
                              IsDownloadable = false,
                              IsCurrentLogin = true
                          });
                        await PickAndShowFile();
                    }
                    else
                    {
                        if (await Application.Current.MainPage.DisplayAlert("Permissions Denied", "Unable To Open Photo & Video Library. open app setting?", "Open", "Cancel"))
                            CrossPermissions.Current.OpenAppSettings();
                    }
                }
                else if (action == "Camera")
                        {
                    await CrossMedia.Current.Initialize();

                    // Both checks must pass. Without a camera or without photo capture support, an
                    // alert is shown and no permission is requested.
                    if (!CrossMedia.Current.IsCameraAvailable || !CrossMedia.Current.IsTakePhotoSupported)
                    {
                        await Application.Current.MainPage.DisplayAlert("No Camera", "No camera avaialble.", "OK");
                        return;
                    }

                    var cameraStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                    var storageStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Photos);

                    // Camera and Photos must both be granted. If either is missing, both are
                    // requested in one call and both results are read back.
                    if (cameraStatus != PermissionStatus.Granted || storageStatus != PermissionStatus.Granted)
                    {
                        var results = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera, Permission.Photos);
                        cameraStatus = results[Permission.Camera];
                        storageStatus = results[Permission.Photos];
                    }

                    if (cameraStatus == PermissionStatus.Granted && storageStatus == PermissionStatus.Granted)
                    {
                        var name = Guid.NewGuid().ToString() + ".jpg";
                        // The same GUID name is used for the stored photo and for the attachment
                        // name that is uploaded.
                        var file = await CrossMedia.Current.TakePhotoAsync(new Plugin.Media.Abstractions.StoreCameraMediaOptions
                        {
                            Directory = "Sample",
                            Name = name
                        });
                        if (file == null) return;
                        this.attachedFiles.Add(
                            new Attachments
                            {
                                AttachmentName = name,
                                AttachmentFileLink = file.Path,
                                AttachmentStream = file.GetStream()
                            });


                        this.Attachments.Add(
                          new Attachments
                          {
                              AttachmentName = name,
                              AttachmentFileLink = file.Path,
                              AttachmentStream = file.GetStream(),
                              IsDownloadable = false,
                              IsCurrentLogin = true
                          });
                        await PickAndShowFile();
                    }
                    else
                    {
                        if (await Application.Current.MainPage.DisplayAlert("Permissions Denied", "Unable to take photos. open app setting?", "Open", "Cancel"))
                            CrossPermissions.Current.OpenAppSettings();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the branches above ends the command here, and its message is
                // shown as a long toast.
                DependencyService.Get<IMessage>().LongAlert(ex.Message);
            }

        });

        /// <summary>
        /// Fetches the attachment list for entityId, reading the server address from
        /// App.Current.Properties["host"]. showIgnoreAttachment is passed straight through as a
        /// query value. When the response has no data, its Description is shown and the current
        /// list and height stay unchanged.
        /// </summary>
        public async Task GetAllAttachments(int entityId, bool showIgnoreAttachment=false)
        {
            RestClient<AttachmentsList> restclient = new RestClient<AttachmentsList>();
            var fetchTicketAttachmentFileList = await restclient.Get($"{App.Current.Properties["host"].ToString()}/iVision_api/Ticket/AttachmentList?entityId={entityId}&showIgnoreAttachment={showIgnoreAttachment}");
            if (fetchTicketAttachmentFileList.Data == null)
            {
                DependencyService.Get<IMessage>().LongAlert(fetchTicketAttachmentFileList.Description);
                return;
            }
            Attachments = fetchTicketAttachmentFileList.Data.Data;
            ListHeight = 50 * Attachments.Count;
            // A new collection is built on every fetch, so the bound list is swapped as a whole
            // with one property change. Each item's callbacks call back into this view model.
            this.ObTicketFilesList = new ObservableCollection<SingleAttachmentItemViewModel>(Attachments.Select(ci => new SingleAttachmentItemViewModel(ci)
            {
                DeleteAttachment = async (a) =>
                {
                    // Deletion runs only when the user confirms with the localized yes button.
                    // Declining does nothing.
                    var result = await Application.Current.MainPage.DisplayAlert(Localization.Localization.GetString("admin.ticketapp.attachment.delete.confirmation.title"), Localization.Localization.GetString("admin.ticketapp.attachment.delete.confirmation"), Localization.Localization.GetString("admin.ticketapp.yes"), Localization.Localization.GetString("admin.ticketapp.no"));
                    if (result)
                        await DeleteSelectedAttachment(a);
                },
                DownloadAttachment = async (a) =>
                {
                    try
                    {
                        // Opens the entry's Daolnwod address with the system launcher. A malformed
                        // address throws from the Uri constructor, and that message is shown as a
                        // toast.
                        await Launcher.OpenAsync(new Uri(a.Daolnwod));
                    }
                    catch (Exception ex)
                    {
                        DependencyService.Get<IMessage>().LongAlert(ex.Message);
                    }
                },
                ImagePreview = async (a) =>
                {
                    await OpenImagePopup(a);
                },
                IsEdit = true
            }));
        }

        /// <summary>
        /// Entries with an Id of 0 or less are skipped without any message. For the rest, a failed
        /// call shows its Description, and a refused delete shows the server's Message. Only an
        /// accepted delete shows the Message and then refetches the list.
        /// </summary>
        public async Task DeleteSelectedAttachment(Attachments attachment)
        {
            if (attachment.Id > 0)
            {
                RestClient<BaseModel> restclient = new RestClient<BaseModel>();
                var response = await restclient.Get($"{App.Current.Properties["host"].ToString()}/iVision_api/common/AppDeleteAttachment/?Id={attachment.Id}");
                if (response.Success)
                {
                    if (response.Data.Success)
                    {
                        DependencyService.Get<IMessage>().LongAlert(response.Data.Message);
                        await GetAllAttachments(TicketId, false);
                    }
                    else
                    {
                        DependencyService.Get<IMessage>().LongAlert(response.Data.Message);
                    }
                }
                else
                {
                    DependencyService.Get<IMessage>().LongAlert(response.Description);
                }
            }
        }

        /// <summary>
        /// Pushes an ImageViewPopup for the attachment's link. Paths that don't end in an image
        /// extension do nothing, with no message.
        /// </summary>
        public async Task OpenImagePopup(Attachments a)
        {
            // This check ignores case and looks only at how the path ends, so "x.PNG" gets a
            // preview too. Any path ending in "jpg", even without a dot, does.
            if (a.AttachmentFileLink.EndsWith("png", StringComparison.OrdinalIgnoreCase) || a.AttachmentFileLink.EndsWith("jpeg", StringComparison.OrdinalIgnoreCase) || a.AttachmentFileLink.EndsWith("jpg", StringComparison.OrdinalIgnoreCase))
            {
                ImageViewPopup imageView = new ImageViewPopup(a.AttachmentFileLink);
                await PopupNavigation.Instance.PushAsync(imageView);
            }
        }

        /// <summary>
        /// Uploads the whole attachedFiles queue for TicketId under the "Ticket" type. Success
        /// needs both the call and its payload to succeed; only then is the queue emptied and the
        /// list refetched. On failure, the toast shows the payload's Message if the call itself
        /// went through, and otherwise the call's Description.
        /// </summary>
        private async Task PickAndShowFile()
        {
            try
            {
                this.IsBusy = true;
                CommonServices commonServices = new CommonServices();
                var uploadResult = await commonServices.UploadAttachment(attachedFiles, TicketId, "Ticket");

                if (uploadResult.Success && uploadResult.Data.Success == true)
                {
                    this.attachedFiles = new List<Attachments>();
                    await GetAllAttachments(TicketId, false);
                }
                else
                {
                    DependencyService.Get<IMessage>().LongAlert(uploadResult.Success ? uploadResult.Data.Message : uploadResult.Description);
                }
                this.IsBusy = false;
            }
            catch (Exception ex)
            {
                this.IsBusy = false;
                DependencyService.Get<IMessage>().LongAlert(ex.Message);
            }
           
        }
    }
}
