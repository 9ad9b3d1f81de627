// Stand-in for the phone (the Xamarin.Forms platform) and its console: the phone-side implementations of
// the app's own DependencyService interfaces (toasts and the clipboard).
using System;
using LanroTra.Helpers;
using LanroTra.Models;

namespace HeadlessDevice
{
    public sealed class Toasts : IMessage
    {
        public void LongAlert(string message) => Console.WriteLine("toast: " + message);

        public void ShortAlert(string message) => Console.WriteLine("toast: " + message);
    }

    public sealed class Clipboard : IClipboardService
    {
        public string Text { get; private set; }

        public void CopyToClipboard(string text)
        {
            Text = text;
            Console.WriteLine("clipboard: " + text);
        }
    }
}
