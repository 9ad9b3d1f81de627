// Stand-in for the phone (the Xamarin.Forms platform) and its console: the console start.
// `dotnet run --project stubs/Device [-- --data DIR]`, then one command a line; the screen is printed after each.
using System;
using System.IO;

namespace HeadlessDevice
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".lanrotra-device");
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--data" && i + 1 < args.Length)
                    data = args[++i];
                else
                {
                    Console.Error.WriteLine("usage: Device [--data DIR]");
                    return 2;
                }
            }
            var phone = Phone.Start(data);
            Phone.Stdout.WriteLine(phone.Screen());
            Phone.Stdout.WriteLine();
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                if (line.Trim() == "quit")
                    break;
                if (line.Trim() == "")
                    continue;
                try
                {
                    Phone.Stdout.WriteLine(phone.Do(line));
                }
                catch (CommandException e)
                {
                    Phone.Stdout.WriteLine(e.Screen);
                }
                Phone.Stdout.WriteLine();
                Phone.Stdout.Flush();
            }
            phone.Stop();
            return 0;
        }
    }
}
