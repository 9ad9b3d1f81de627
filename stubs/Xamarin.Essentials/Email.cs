// Stand-in for the phone platform build of the Xamarin.Essentials assembly: Email prints the message
// that a mail app would be opened with (the package's netstandard build only throws).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class EmailMessage
    {
        public string Subject { get; set; }
        public List<string> To { get; set; }
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            string to = message?.To == null ? "" : string.Join(";", message.To);
            Console.WriteLine(("email: " + to + " " + message?.Subject).TrimEnd());
            return Task.CompletedTask;
        }
    }
}
