/*
 * A single work log entry with hours, dates as a DateTime and as strings, edit permission flags
 * and a CustomProperties object.
 */
using System;

namespace LanroTra.Models
{
	public class WorkLogs
	{
		public string EmployeeName { get; set; }
		public bool IsCurrentEmployee { get; set; }
		public string Description { get; set; }
		/// <summary>
		/// TotalHours is decimal, so fractions of an hour are kept, unlike the int in WorkLogList.
		/// </summary>
		public decimal TotalHours { get; set; }
		public DateTime CreatedOn { get; set; }
		public string InputTime { get; set; }
		public string DisplayDate { get; set; }
		public string WorklogDate { get; set; }
		public string InputTimeUnit { get; set; }
		public bool CanManageOtherEmployee { get; set; }
		public bool CanEditWorkLog { get; set; }
		public int Id { get; set; }
		public object WebResponseMessage { get; set; }
		public bool WebResponseStatus { get; set; }

		public CustomProperties CustomProperties { get; set; }

	}
}
