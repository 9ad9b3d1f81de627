using System.Collections.Generic;

namespace LanroTra.Models
{
	/// <summary>
	/// A list row from the server: a language (Id, Name, flag, culture) or a label/value pair.
	/// </summary>
	public class Obj
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public string FlagImageFileName { get; set; }
		public string LanguageCulture { get; set; }
		public string UniqueSeoCode { get; set; }
		public bool selected { get; set; }
		public string label { get; set; }
		public int value { get; set; }
	}

	/// <summary>
	/// The languages the server offers.
	/// </summary>
	public class LanguageListModel : BaseModel
	{
		public List<Obj> obj { get; set; }
	}
}
