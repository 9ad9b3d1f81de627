// Stand-in for the phone platform build of the Xamarin.Essentials assembly: Launcher records and prints
// every address the app opens (the package's netstandard build only throws).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        // Every address opened so far, as the app wrote it.
        public static List<string> Opened { get; } = new List<string>();

        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));

        public static Task OpenAsync(Uri uri)
        {
            if (uri == null)
                throw new ArgumentNullException(nameof(uri));
            Opened.Add(uri.OriginalString);
            Console.WriteLine("open: " + uri.OriginalString);
            return Task.CompletedTask;
        }
    }
}
