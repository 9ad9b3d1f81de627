/*
 * Holds SelectListItem options in Item, which the constructor creates empty, together with an id
 * and a web response message and status.
 */
using LanroTra.Models;
using System.Collections.Generic;

namespace LanroTra.Models
{
	public class WatcherListModel : BaseModel
	{
		public List<SelectListItem> Item { get; set; }

		public WatcherListModel()
		{
			Item = new List<SelectListItem>();
		}
		public int Id { get; set; }
		public int MyProperty { get; set; }

		public string WebResponseMessage { get; set; }
		public bool WebResponseStatus { get; set; }
	}
}
