/*
 * Wraps one attachment for display and routes delete, download and preview taps to callbacks set
 * by the owner, each receiving the wrapped attachment.
 */
using LanroTra.Models;
using System;
using Xamarin.Forms;

namespace LanroTra.ViewModels
{
    public class SingleAttachmentItemViewModel : BindableObject
    {
        public SingleAttachmentItemViewModel(Attachments model)
        {
            Model = model;
        }

        public Attachments Model { get; set; }
        public bool IsEdit { get; set; }
        /// <summary>
        /// Assigned after construction; when a callback is unset, its matching command does
        /// nothing.
        /// </summary>
        public Action<Attachments> DeleteAttachment { get; set; }
        public Action<Attachments> DownloadAttachment { get; set; }
        public Action<Attachments> ImagePreview { get; set; }

        /// <summary>
        /// Each read builds a new Command, whose action passes Model as it stands when executed.
        /// </summary>
        public Command DeleteCommand => new Command(() =>
        {
            if (DeleteAttachment != null)
                DeleteAttachment(Model);
        });

        public Command DownloadCommand => new Command(() =>
        {
            if (DownloadAttachment != null)
                DownloadAttachment(Model);
        });

        public Command ImagePreviewCommand => new Command(() =>
        {
            if (ImagePreview != null)
                ImagePreview(Model);
        });
    }
}
