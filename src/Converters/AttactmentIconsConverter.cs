/*
 * Picks the image for an attachment from its link: png, jpg and jpeg files show the picture
 * itself, pdf, doc/docx and xls/xlsx get a bundled icon, and anything else a generic file icon.
 */
using System;
using System.Globalization;
using System.IO;
using Xamarin.Forms;

namespace LanroTra.Converters
{
    /// <summary>
    /// An attachment's link to the image shown for it: the picture itself for an image file,
    /// else the icon of its file type.
    /// </summary>
    public class AttactmentIconsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string link = value as string;
            // Null, a non-string value or an empty link gets the generic icon rather than null.
            if (string.IsNullOrEmpty(link))
                return ImageSource.FromFile("file_icon.png");
            // The extension is matched without its dot and in lower case, so "Report.PDF" gives
            // "pdf" and the pdf icon.
            switch (Path.GetExtension(link).TrimStart('.').ToLowerInvariant())
            {
                case "png":
                case "jpg":
                case "jpeg":
                    // Pictures go through ImageSourceConverter, so an http or https link loads
                    // from the web and any other link as a local file.
                    return new ImageSourceConverter().Convert(link, targetType, parameter, culture);
                case "pdf":
                    return ImageSource.FromFile("pdf_icon.png");
                case "doc":
                case "docx":
                    return ImageSource.FromFile("doc_icon.png");
                case "xls":
                case "xlsx":
                    return ImageSource.FromFile("xls_icon.png");
                default:
                    return ImageSource.FromFile("file_icon.png");
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
