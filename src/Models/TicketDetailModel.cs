/*
 * The full detail record for one ticket: a flat set of settable properties with no logic beyond
 * creating one list. Many lookups follow an Id, Name and Available-list pattern, for example
 * CompanyId, SearchCompanyName and AvailableInternalCompany. Properties typed object or
 * List<object> accept any value without type checks, so readers must cast.
 */
using System.Collections.Generic;

namespace LanroTra.Models
{
	public class TicketDetailModel
	{
		/// <summary>
		/// PrimaryAssignees is the only collection created here, and every Available list starts
		/// null, so code reading one must handle null.
		/// </summary>
		public TicketDetailModel()
		{
			PrimaryAssignees = new List<SelectListItem>();
		}
		/// <summary>
		/// These booleans are independent, and nothing in the class stops Scheduled and UnScheduled
		/// from both being true.
		/// </summary>
		public bool TicketList { get; set; }
		public bool ToBeScheduled { get; set; }
		public bool Scheduled { get; set; }
		public bool UnScheduled { get; set; }
		public bool PreviousDay { get; set; }
		public bool NextDay { get; set; }
		public bool Storingsdienst { get; set; }
		/// <summary>
		/// The times are ints while the colours are untyped, so a colour may hold any value or
		/// null.
		/// </summary>
		public int ResponseTime { get; set; }
		public object ResponseColour { get; set; }
		public int ResolveTime { get; set; }
		public object ResolveColour { get; set; }
		public bool CommentWatcher { get; set; }
		public object SettingName { get; set; }
		public int WidgetDisplayOrder { get; set; }
		/// <summary>
		/// InternalCompanyId picks one entry and AvailableInternalCompany holds the candidates, but
		/// the class never checks that the id appears in the list.
		/// </summary>
		public int InternalCompanyId { get; set; }
		public string InternalCompanyName { get; set; }
		public List<object> AvailableInternalCompany { get; set; }
		public int CompanyId { get; set; }
		public string SearchCompanyName { get; set; }
		public string CompanyPhoneNumber { get; set; }
		public int ContactId { get; set; }
		public string ContactName { get; set; }
		public List<object> AvailableContacts { get; set; }
		public int ReporterId { get; set; }
		public string ReporterName { get; set; }
		public int AssigneeId { get; set; }
		public string AssigneeName { get; set; }
		public int RecursiveTicketId { get; set; }
		public bool IsRecursiveTicket { get; set; }
		/// <summary>
		/// The preferred assignee pairs an int id with an object name, unlike AssigneeId and
		/// AssigneeName, whose name is a string.
		/// </summary>
		public int PreferedOutdoorAssigneeId { get; set; }
		public bool ManageWorkLog { get; set; }
		public object PreferedOutdoorAssigneeName { get; set; }
		public int AddressId { get; set; }
		public string AddressName { get; set; }
		public List<object> AvailableAddresses { get; set; }
		public int ServiceId { get; set; }
		public string ServiceName { get; set; }
		public List<object> AvailableServices { get; set; }
		public int TypeId { get; set; }
		public string TypeName { get; set; }
		public List<object> AvailableTypes { get; set; }
		/// <summary>
		/// PriorityName is object here but string in TicketModel, so copying between the two needs
		/// a conversion.
		/// </summary>
		public int PriorityId { get; set; }
		public object PriorityName { get; set; }
		public List<object> AvailablePriorities { get; set; }
		public int CostItemId { get; set; }
		public string CostItem { get; set; }
		public List<object> AvailableCostItem { get; set; }
		/// <summary>
		/// WorkFlow is numeric, WorkFlowStatus is text and CurrentWorkFlowStatus is untyped, and
		/// nothing keeps the three consistent.
		/// </summary>
		public int WorkFlow { get; set; }
		public string WorkFlowStatus { get; set; }
		public object CurrentWorkFlowStatus { get; set; }
		public List<object> AvailableWorkFlow { get; set; }
		public int EmployeeId { get; set; }
		public List<object> AvailableEmployees { get; set; }
		public bool IsSetToWaitingForCustomer { get; set; }
		public int ProjectId { get; set; }
		public object ProjectName { get; set; }
		public object ContactFirstName { get; set; }
		public object ContactLastName { get; set; }
		public object ContactEmail { get; set; }
		public string ContactPhone { get; set; }
		public string ContactCellPhone { get; set; }
		public object AvailableProjects { get; set; }
		public int CurrentEmployeeId { get; set; }
		public string Subject { get; set; }
		public string DescriptionInternal { get; set; }
		public string DescriptionExternal { get; set; }
		public string Solution { get; set; }
		public bool RequestGuarantee { get; set; }
		public bool StopToSendEmail { get; set; }
		public object ScheduleInformation { get; set; }
		public string UniqueNumber { get; set; }
		public int UniqueId { get; set; }
		public bool IsInProgressRemote { get; set; }
		public object TicketNumber { get; set; }
		public int QACount { get; set; }
		public bool MailToWaitForCustomer { get; set; }
		public object CreatedOnUtc { get; set; }
		/// <summary>
		/// Dates come in several unsynchronised forms: untyped DateStart and DateStop, their
		/// untyped string variants, and plain strings StartDate, EndDate, StartTime and EndTime.
		/// </summary>
		public object LastActionDate { get; set; }
		public object DateStart { get; set; }
		public string StartDate { get; set; }
		public object DateStop { get; set; }
		public object DateStartString { get; set; }
		public object DateStopString { get; set; }
		public string EndDate { get; set; }
		public string StartTime { get; set; }
		public string EndTime { get; set; }
		public List<object> AvailableCommunicationTime { get; set; }
		public object EmployeeName { get; set; }
		public bool IsOldTicket { get; set; }
		public bool IsResolve { get; set; }
		public List<object> AvailableDates { get; set; }
		public List<object> TicketModelList { get; set; }
		public int NumberOfAvailableProductAttributes { get; set; }
		public int Id { get; set; }
		public bool CustomOrderMapped { get; set; }

		/// <summary>
		/// A single PrimaryAssignee flag sits beside the PrimaryAssignees option list, and the
		/// class does not link the two.
		/// </summary>
		public bool PrimaryAssignee { get; set; }

		public List<SelectListItem> PrimaryAssignees { get; set; }
	}
}
