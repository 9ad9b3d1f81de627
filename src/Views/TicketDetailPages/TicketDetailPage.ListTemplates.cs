/*
 * Builds two list-cell templates for the ticket detail page. One shows each item's bound Text in a
 * gray label and sends taps to Clipboard_Tapped. The other wraps a SingleAttachmentItemView. Each
 * DataTemplate factory runs once per created cell, so every cell gets its own view and gesture
 * recognizer.
 */
using LanroTra.CustomStyles;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LanroTra.Views.TicketDetailPages
{
	public partial class TicketDetailPage : ContentPage
	{
		private DataTemplate CreateCopyableTextTemplate()
		{
			return new DataTemplate(() =>
			{
				var label = new Label
				{
					BackgroundColor = Color.White,
					FontSize = 14,
					HeightRequest = 40,
					HorizontalTextAlignment = TextAlignment.Start,
					TextColor = Color.Gray,
					VerticalTextAlignment = TextAlignment.Center
				};
				// The binding path is resolved against each row's item as its binding context.
				label.SetBinding(Label.TextProperty, "Text");

				var tapGesture = new TapGestureRecognizer();
				tapGesture.Tapped += Clipboard_Tapped;
				label.GestureRecognizers.Add(tapGesture);

				var cell = new CustomViewCell();
				// The selection color equals the label's white background, so selecting a copyable
				// row shows no visible highlight.
				cell.SetValue(CustomViewCell.SelectedItemBackgroundColorProperty, Color.White);
				cell.View = label;
				return cell;
			});
		}

		private DataTemplate CreateAttachmentTemplate()
		{
			return new DataTemplate(() =>
			{
				var attachmentView = new SingleAttachmentItemView
				{
					BackgroundColor = Color.White
				};

				var cell = new CustomViewCell();
				// Attachment rows, unlike text rows, visibly highlight light gray when selected.
				cell.SetValue(CustomViewCell.SelectedItemBackgroundColorProperty, Color.LightGray);
				cell.View = attachmentView;
				return cell;
			});
		}
	}
}
