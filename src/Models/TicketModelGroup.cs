/*
 * A grouped ticket list response. TicketModelGroup wraps a list of groups with a total, and each
 * TicketModelGroupList carries its tickets with a start date, a priority and scheduling flags.
 */
using System;
using System.Collections.Generic;

namespace LanroTra.Models
{
	public class TicketModelGroupList : BaseModel
	{
		public List<TicketModel> TicketModelList { get; set; }
		public DateTime? DateStart { get; set; }
		public string DateStartString { get; set; }
		public int PriorityId { get; set; }
		public string PriorityName { get; set; }
		public bool ToBeScheduled { get; set; }
		public bool Scheduled { get; set; }
		public int Id { get; set; }

	}

	public class TicketModelGroup
	{
		public object ExtraData { get; set; }
		public List<TicketModelGroupList> Data { get; set; }
		public object Errors { get; set; }
		public int Total { get; set; }
	}
}
