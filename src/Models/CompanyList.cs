using System.Collections.Generic;

namespace LanroTra.Models
{
	/// <summary>
	/// Companies whose name matches the typed text; each row is a label/value Obj.
	/// </summary>
	public class CompanyList
	{
		public int TotalCount { get; set; }
		public List<Obj> Data { get; set; }
	}

	/// <summary>
	/// The contacts, internal companies and delivery addresses a new ticket can name for a company.
	/// </summary>
	public class GetTicketInfoModel
	{
		public List<ContactList> ContactList { get; set; }
		public List<InternalCompanyList> InternalCompanyList { get; set; }
		public List<DelieveryAddressList> DelieveryAddressList { get; set; }
	}

	public class ContactList : SelectListItem
	{
		public object Group { get; set; }
	}

	public class InternalCompanyList : SelectListItem
	{
		public object Group { get; set; }
	}

	public class DelieveryAddressList : SelectListItem
	{
		public object Group { get; set; }
	}

	/// <summary>
	/// The products and services of a company: the same shape as a watcher list.
	/// </summary>
	public class CompanyProductServiceList : WatcherListModel
	{
	}

	/// <summary>
	/// Not read field by field anywhere: work logs may carry it.
	/// </summary>
	public class CustomProperties
	{
	}
}
