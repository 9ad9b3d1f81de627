/*
 * Saves and loads the localization string table as JSON in one fixed file under MyDocuments.
 * WriteData replaces the whole file, and ReadData deserializes it into a key-to-text dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace LanroTra.Helper
{
	public static class IFileReadWrite
	{
		public static void WriteData(string data)
        {
            string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string fileName = Path.Combine(folderPath, "LanroTraLocalization.json");
            File.WriteAllText(fileName, data);
        }

		public static Dictionary<string, string> ReadData()
        {
            string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            string fileName = Path.Combine(folderPath, "LanroTraLocalization.json");
            // Throws if the file is missing or unreadable, and Localization catches this and falls
            // back to the key.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(fileName));
        }
    }
}
