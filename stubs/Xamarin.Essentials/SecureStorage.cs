// Stand-in for the phone platform build of the Xamarin.Essentials assembly: SecureStorage keeps its values
// in a file of the phone's data folder, where a phone keeps them in its keystore (the package's netstandard
// build only throws).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        // The phone's data folder; the Device sets it.
        public static string Folder { get; set; } = ".";

        private static string StoreFile => Path.Combine(Folder, "securestorage");

        public static Task<string> GetAsync(string key) =>
            Task.FromResult(Read().TryGetValue(key, out string value) ? value : null);

        public static Task SetAsync(string key, string value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            var values = Read();
            values[key] = value;
            Write(values);
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            var values = Read();
            if (!values.Remove(key))
                return false;
            Write(values);
            return true;
        }

        // One "key value" line per entry, both Base64, so any text survives.
        private static Dictionary<string, string> Read() =>
            !File.Exists(StoreFile) ? new Dictionary<string, string>() :
                File.ReadAllLines(StoreFile).Select(l => l.Split(' ')).ToDictionary(p => Decode(p[0]), p => Decode(p[1]));

        private static void Write(Dictionary<string, string> values) =>
            File.WriteAllLines(StoreFile, values.Select(kv => Encode(kv.Key) + " " + Encode(kv.Value)));

        private static string Encode(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

        private static string Decode(string text) => Encoding.UTF8.GetString(Convert.FromBase64String(text));
    }
}
