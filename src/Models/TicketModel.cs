/*
 * A ticket summary record with two computed display strings. SearchCompanyNameAndAddressName joins
 * company and address with " | ". StartTimeAndEndTime joins the two times with " - " only when
 * both are present.
 */
using System;

namespace LanroTra.Models
{
	public class TicketModel
	{
		public bool Scheduled { get; set; }
		public bool ToBeScheduled { get; set; }
		public string SearchCompanyName { get; set; }
		public string ExtraRemark { get; set; }
		public string ContactName { get; set; }
		public string ReporterName { get; set; }
		public string AssigneeName { get; set; }
		public int AddressId { get; set; }
		public string AddressName { get; set; }
		public string SearchCompanyNameAndAddressName
		{
			get
			{
				// A null part concatenates as empty, so company "North" and address "Main 1" give
				// "North | Main 1", and a null address gives "North | ".
				return SearchCompanyName + " | " + AddressName;
			}
			set
			{
				value = SearchCompanyName + " | " + AddressName;
			}
		}
		public string TypeName { get; set; }
		public int PriorityId { get; set; }
		public string PriorityName { get; set; }
		public string WorkFlowStatus { get; set; }
		public string Subject { get; set; }
		public string DescriptionInternal { get; set; }
		public string DescriptionExternal { get; set; }
		public string UniqueNumber { get; set; }
		/// <summary>
		/// These dates are nullable DateTime, so absent values stay null, and string forms are kept
		/// beside them.
		/// </summary>
		public DateTime? LastActionDate { get; set; }
		public DateTime? DateStart { get; set; }
		public DateTime? DateStop { get; set; }
		public string DateStartString { get; set; }
		public string DateStopString { get; set; }
		public string StartTime { get; set; }
		public string EndTime { get; set; }
		public bool ManageWorkLog { get; set; }
		public string StartTimeAndEndTime
		{
			get
			{
				// Both times must be non-empty, so "09:00" and "17:00" give "09:00 - 17:00", while
				// a missing end time gives "" rather than half a range.
				if (!string.IsNullOrEmpty(StartTime) && !string.IsNullOrEmpty(EndTime))
				{
					return StartTime + " - " + EndTime;
				}
				return "";
			}
			set
			{
				if (!string.IsNullOrEmpty(StartTime) && !string.IsNullOrEmpty(EndTime))
				{
					value = StartTime + " - " + EndTime;
				}
				else
					value = "";
			}
		}
		
		public string Colour { get; set; }
		public bool IsOldTicket { get; set; }
		public bool IsResolve { get; set; }
		public bool ShowInRed { get; set; }
		public DateTime? CreatedOnUtc { get; set; }
		public int Id { get; set; }
		public object WebResponseMessage { get; set; }
		public bool WebResponseStatus { get; set; }
	}
}
