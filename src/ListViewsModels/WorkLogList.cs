/*
 * A work log row for list display that mirrors WorkLogs. TotalHours is an int, InputTimeUnit is
 * untyped, and it has no edit flag or custom properties.
 */
using System;

namespace LanroTra.ListViewsModels
{
	public class WorkLogList
	{
        public string EmployeeName { get; set; }
		public bool IsCurrentEmployee { get; set; }
		public string Description { get; set; }
		public int TotalHours { get; set; }
		public DateTime CreatedOn { get; set; }
		public string InputTime { get; set; }
		public string DisplayDate { get; set; }
		public object InputTimeUnit { get; set; }
		public bool CanManageOtherEmployee { get; set; }
		public int Id { get; set; }
		public object WebResponseMessage { get; set; }
		public bool WebResponseStatus { get; set; }
	}
}
