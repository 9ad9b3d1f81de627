/*
 * Backs a ticket's work-log screen. It loads the ticket's work logs into TicketWorkListCollection
 * and sends create, edit and delete requests to the server as GET calls with query parameters. The
 * add form's values and the edit popup's values are bindable properties that the commands read at
 * the moment they execute. A successful create or edit clears its time and description inputs and
 * reloads the list, while a delete only shows the server's message. The loader and the request
 * methods are async void, so commands start them without waiting, and results arrive through
 * property changes and toasts.
 */
using LanroTra.Models;
using LanroTra.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LanroTra.Localization;

namespace LanroTra.ViewModels
{
    public class TicketWorklogPageViewModel : BindableObject
    {
        // Datatypes
        public ObservableCollection<WorkLogs> mTicketWorklogListCollection;
        public ObservableCollection<WorkLogs> TicketWorkListCollection
        {
            get { return mTicketWorklogListCollection; }
            set
            {
                mTicketWorklogListCollection = value;
                this.OnPropertyChanged("TicketWorkListCollection");
            }
        }

        public ObservableCollection<SelectListItem> mCompanyProductServiceListCollection;
        public ObservableCollection<SelectListItem> CompanyProductServiceListCollection
        {
            get { return mCompanyProductServiceListCollection; }
            set
            {
                mCompanyProductServiceListCollection = value;
                this.OnPropertyChanged("CompanyProductServiceListCollection");
            }
        }

        public int mTicketId;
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
        /// Defaults to the moment the view model is created. addTicketWorklog sends only its date
        /// part, formatted as day-month-year.
        /// </summary>
        public DateTime mWorklogDateInput = DateTime.Now;
        public DateTime WorklogDateInput
        {
            get
            {
                return mWorklogDateInput;
            }

            set
            {
                mWorklogDateInput = value;
                this.OnPropertyChanged("WorklogDateInput");
            }
        }

        /// <summary>
        /// Stops addTicketWorklog from sending a second create while one is pending. It is reset
        /// when a response arrives, on both the success and the failure branch.
        /// </summary>
        public bool IsRunning = false;

        public string mWorklogTimeInput = String.Empty;
        public string WorklogTimeInput
        {
            get
            {
                return mWorklogTimeInput;
            }

            set
            {
                mWorklogTimeInput = value;
                this.OnPropertyChanged("WorklogTimeInput");
            }
        }

        public string mDescription;
        public string Description
        {
            get
            {
                return mDescription;
            }

            set
            {
                mDescription = value;
                this.OnPropertyChanged("Description");
            }
        }



        public bool mEditWorkLogsPopUpVisible;
        public bool EditWorkLogsPopUpVisible
        {
            get
            {
                return mEditWorkLogsPopUpVisible;
            }

            set
            {
                mEditWorkLogsPopUpVisible = value;
                this.OnPropertyChanged("EditWorkLogsPopUpVisible");
            }
        }

        public int mEditWorkLogId;
        public int EditWorkLogId
        {
            get
            {
                return mEditWorkLogId;
            }

            set
            {
                mEditWorkLogId = value;
                this.OnPropertyChanged("EditWorkLogId");
            }
        }

        /// <summary>
        /// Held as a string and sent as typed, unlike the add form's DateTime, which is reformatted
        /// before sending.
        /// </summary>
        public string mEditWorklogDateInput;
        public string EditWorklogDateInput
        {
            get
            {
                return mEditWorklogDateInput;
            }

            set
            {
                mEditWorklogDateInput = value;
                this.OnPropertyChanged("EditWorklogDateInput");
            }
        }

        public string mEditWorklogTimeInput= String.Empty;
        public string EditWorklogTimeInput
        {
            get
            {
                return mEditWorklogTimeInput;
            }

            set
            {
                mEditWorklogTimeInput = value;
                this.OnPropertyChanged("EditWorklogTimeInput");
            }
        }

        public string mEditDescription;
        public string EditDescription
        {
            get
            {
                return mEditDescription;
            }

            set
            {
                mEditDescription = value;
                this.OnPropertyChanged("EditDescription");
            }
        }

        public bool mcollapseButtonStackLayOut;
        public bool collapseButtonStackLayOut
        {
            get
            {
                return mcollapseButtonStackLayOut;
            }

            set
            {
                mcollapseButtonStackLayOut = value;
                this.OnPropertyChanged("collapseButtonStackLayOut");
            }
        }

        public bool maddworklogStackLayOut=true;
        public bool addworklogStackLayOut
        {
            get
            {
                return maddworklogStackLayOut;
            }

            set
            {
                maddworklogStackLayOut = value;
                this.OnPropertyChanged("addworklogStackLayOut");
            }
        }

        /// <summary>
        /// getAllTicketWorkLogs is async void, so the constructor returns before the load finishes.
        /// TicketWorkListCollection stays null until a response with data arrives.
        /// </summary>
        public TicketWorklogPageViewModel(int id)
        {
            TicketId = id;
            getAllTicketWorkLogs(id);
        }

        //Commands
        public Command AddWorkLog
        {
            // Each read of these command properties builds a new Command. The lambdas read the
            // current input properties when the command executes, not when it is bound.
            get
            {
                return new Command(() => addTicketWorklog(TicketId, WorklogDateInput, WorklogTimeInput, Description));
            }
        }

        public Command EditWorkLog
        {
            get
            {
                return new Command(() => editTicketWorklog(TicketId,EditWorkLogId, EditWorklogDateInput, EditWorklogTimeInput, EditDescription));
            }
        }

        public Command RemoveWorkLog
        {
            get
            {
                // Deletes the work log whose id the edit popup holds. The list is not reloaded
                // afterwards.
                return new Command(() => removeWorkLog(EditWorkLogId));
            }
        }

        public Command<WorkLogs> RemoveCommand
        {
            get
            {
                // The item leaves the shown collection before the server call is made. The list is
                // not reloaded afterwards, so the screen relies on this local removal even if the
                // delete fails.
                return new Command<WorkLogs>(WorkLog =>
                {
                    TicketWorkListCollection.Remove(WorkLog);
                    removeWorkLog(WorkLog.Id);
                });
            }
        }

        public Command RefreshCommand
        {
            get
            {
                return new Command(() => getAllTicketWorkLogs(TicketId));
                
            }
        }

        //Methods
        public async void getAllTicketWorkLogs(int id)
        {
            //get worklogs
            var restClient = new RestClient<TicketWorkLogModel>();
            // The host value is joined directly to the path, so it must already end with a
            // separator for this URL to be well formed.
            var url = App.Current.Properties["host"].ToString() + "iVision_api/Ticket/WorkLogGridList/?id=" + id.ToString();
            var response = await restClient.Get(url);
            var data = response.Data;

            // On a null payload the old collection stays as it is, and a localized server-error
            // toast is shown.
            if (data != null)
            {
                TicketWorkListCollection = new ObservableCollection<WorkLogs>(data.Data);
            }
            else
            {
                DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.server.error"));
            }
        }

        public async void addTicketWorklog(int id, DateTime worklogDateInput, string worklogTimeInput, string description)
        {
            // A call made while a create is pending returns at once, with no message.
            if (!IsRunning)
            {
                IsRunning = true;
                var restClient = new RestClient<BaseModel>();
                // to change the date format as server understands
                var date = worklogDateInput.Date.ToString("dd-MM-yyyy");
                // The description and the time input are URL-escaped, so characters like '&' or
                // spaces cannot corrupt the query.
                var url = App.Current.Properties["host"].ToString() + "iVision_api/Ticket/WorkLogCreate/?EntityId=" + id.ToString() + "&Description=" + Uri.EscapeDataString(description ?? string.Empty) + "&Date=" + date + "&InputTime=" + Uri.EscapeDataString(worklogTimeInput ?? string.Empty);
                var response = await restClient.Get(url);
                var data = response.Data;

                // Any non-null payload counts as done; its own success flag is not checked here.
                // The date input is kept, while the time and description are cleared for the next
                // entry.
                if (data != null)
                {
                    IsRunning = false;
                    WorklogTimeInput = string.Empty;
                    Description = string.Empty;
                    DependencyService.Get<IMessage>().LongAlert(data.Message);
                    getAllTicketWorkLogs(id);
                }
                else
                {
                    IsRunning = false;
                    DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.comment.add"));
                }
            }
        }


        public async void editTicketWorklog(int id,int EditWorkLogId, string editWorklogDateInput, string editWorklogTimeInput, string editDescription)
        {
            var restClient = new RestClient<BaseModel>();
            // The id, date, time and description come from the Edit* properties. The date string
            // is escaped but not reformatted.
            var url = App.Current.Properties["host"].ToString() + "iVision_api/Ticket/WorkLogEditSave/?id=" + EditWorkLogId.ToString() + "&date=" + Uri.EscapeDataString(EditWorklogDateInput ?? string.Empty) + "&inputtime=" + Uri.EscapeDataString(EditWorklogTimeInput ?? string.Empty) + "&description=" + Uri.EscapeDataString(EditDescription ?? string.Empty);
            var response = await restClient.Get(url);
            var data = response.Data;

            if (data != null)
            {
                EditWorklogTimeInput = string.Empty;
                EditDescription = string.Empty;
                DependencyService.Get<IMessage>().ShortAlert(data.Message);
                // The popup closes only when a payload comes back, so after a failed edit the
                // popup stays open with the user's inputs.
                EditWorkLogsPopUpVisible = false;

                getAllTicketWorkLogs(id);
            }
            else
            {
                DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.worklog.add"));
            }
        }

        /// <summary>
        /// Sends the delete and shows the server's Message, or a localized server-error toast when
        /// there is no payload. It changes no collection itself.
        /// </summary>
        public async void removeWorkLog(int id)
        {
            var restClient = new RestClient<BaseModel>();
            var url = App.Current.Properties["host"].ToString() + "iVision_api/Ticket/WorkLogDelete/?id=" + id.ToString();
            var response = await restClient.Get(url);
            var data = response.Data;

            if (data != null)
            {
                DependencyService.Get<IMessage>().LongAlert(data.Message);
            }
            else
            {
                DependencyService.Get<IMessage>().ShortAlert(Localization.Localization.GetString("admin.ticketapp.server.error"));
            }
        }
    }
}
