namespace LanroTra.Models
{
	/// <summary>
	/// A selectable option with its value, display text, selected and disabled flags, and a label.
	/// </summary>
	public class SelectListItem
	{
		public string Value { get; set; }

		public string Text { get; set; }

		public bool Selected { get; set; }

		public bool Disabled { get; set; }

		public string Label { get; set; }
	}
}
