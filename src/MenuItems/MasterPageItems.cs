/*
 * Menu entry data: an id, a title, an icon name and a target Type.
 */
using System;

namespace LanroTra.MenuItems
{
	public class MasterPageItems
	{
		public int id { get; set; }
		public string Title { get; set; }
		public string Icon { get; set; }

		public Type TargetType { get; set; }
	}
}
