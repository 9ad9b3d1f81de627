/*
 * A list response that wraps WorkLogs entries with a total and, unlike the other list responses,
 * does not derive from BaseModel.
 */
using System.Collections.Generic;

namespace LanroTra.Models
{
	public class TicketWorkLogModel
    {
		public object ExtraData { get; set; }
		public List<WorkLogs> Data { get; set; }
		public object Errors { get; set; }
		public int Total { get; set; }
	}
}
