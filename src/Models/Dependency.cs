/*
 * Response shapes for dependency records. TicketDependencyModel wraps a list of Dependency entries
 * with a total, and each Dependency holds order summary fields and its line items.
 */
using System.Collections.Generic;

namespace LanroTra.Models
{
	public class Dependency
	{
		/// <summary>
		/// Starting with an empty list keeps OrderLineItems non-null unless something assigns null
		/// to it.
		/// </summary>
		public Dependency()
		{
			OrderLineItems = new List<OrderLineItem>();
		}
		public string Subject { get; set; }
		public object WorkFlowStatus { get; set; }
		public string SearchCompanyName { get; set; }
		public string InternalCompanyName { get; set; }
		public object ContactName { get; set; }
		public object CreatedOnUtc { get; set; }
		public int TicketId { get; set; }
		public int CustomOrderId { get; set; }
		public string UniqueNumber { get; set; }
		public double TotalOrderAmount { get; set; }
		public object AssigneeName { get; set; }
		public string StatusName { get; set; }
		public string EmployeeName { get; set; }
		public string CreatedDate { get; set; }
		public int Id { get; set; }

		public List<OrderLineItem> OrderLineItems { get; set; }
	}
	public class OrderLineItem
	{
		/// <summary>
		/// The quantity is decimal, so fractional amounts survive.
		/// </summary>
		public decimal BuyingQuantity { get; set; }
		public string Name { get; set; }
		public int Id { get; set; }
	}

	public class TicketDependencyModel : BaseModel
	{
		public object ExtraData { get; set; }
		public List<Dependency> Data { get; set; }
		public object Errors { get; set; }
		public int Total { get; set; }
	}
}
