// Stand-in for the Xamarin.FFImageLoading.Forms package: CachedImage is a Forms Image
// (Source, Aspect and their bindable properties come from Image); the converter turns text into an ImageSource.
using System;
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
    }

    public class ImageSourceConverter : TypeConverter
    {
        // An absolute non-file address becomes a UriImageSource, anything else a file name.
        public override object ConvertFromInvariantString(string value)
        {
            if (value == null)
                return null;
            if (Uri.TryCreate(value, UriKind.Absolute, out Uri uri) && uri.Scheme != "file")
                return ImageSource.FromUri(uri);
            return ImageSource.FromFile(value);
        }
    }
}
