using Xamarin.Forms;
using LanroTra.CustomStyles;

namespace LanroTra.Views.TicketDetailPages
{
	public partial class TicketCommentPage : ContentPage
	{
		private DataTemplate CreateAttachmentIconTemplate()
		{
			return new DataTemplate(() =>
			{
				var container = new StackLayout
				{
					Padding = new Thickness(0),
					HorizontalOptions = LayoutOptions.Fill,
					Spacing = 0
				};

				var icon = new Image
				{
					Margin = new Thickness(0),
					Aspect = Aspect.AspectFit,
					HeightRequest = 35,
					HorizontalOptions = LayoutOptions.Center,
					MinimumHeightRequest = 35,
					VerticalOptions = LayoutOptions.Center
				};
				// If the converter key is not found, the cast yields null and the binding passes
				// the raw link through unconverted.
				icon.SetBinding(Image.SourceProperty, new Binding("AttachmentFileLink",
					converter: FindResource("AttactmentIconsConverter") as IValueConverter));

				container.Children.Add(icon);
				return container;
			});
		}

		private DataTemplate CreateAttachmentItemTemplate()
		{
			return new DataTemplate(() =>
			{
				var cell = new CustomViewCell();
				// Selected rows turn light grey while the item view itself stays white.
				cell.SetValue(CustomViewCell.SelectedItemBackgroundColorProperty, Color.LightGray);

				var item = new SingleAttachmentItemView
				{
					BackgroundColor = Color.White
				};

				cell.View = item;
				return cell;
			});
		}

		/// <summary>
		/// Looks up the page's own resources before the application's, so a page-level key shadows
		/// an app-wide one. Returns null when neither has the key or either dictionary is missing.
		/// </summary>
		private object FindResource(string key)
		{
			object value;
			if (Resources != null && Resources.TryGetValue(key, out value))
				return value;
			if (Application.Current != null && Application.Current.Resources != null
				&& Application.Current.Resources.TryGetValue(key, out value))
				return value;
			return null;
		}
	}
}
