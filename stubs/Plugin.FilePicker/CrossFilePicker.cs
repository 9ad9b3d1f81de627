// Stand-in for the Xam.Plugin.FilePicker package: a pick awaits FilePickerImplementation.ChooseFile
// (set by the Device, answered by its `attach <path>` command) and hands back that file; null = cancelled.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.FilePicker.Abstractions
{
    public interface IFilePicker
    {
        Task<FileData> PickFile();
    }

    public class FileData
    {
        private readonly byte[] data;

        internal FileData(string filePath, string fileName, byte[] data)
        {
            FilePath = filePath;
            FileName = fileName;
            this.data = data;
        }

        public string FileName { get; }

        public string FilePath { get; }

        // A new stream over the file's bytes on every call.
        public Stream GetStream() => new MemoryStream(data, false);
    }
}

namespace Plugin.FilePicker
{
    using Plugin.FilePicker.Abstractions;

    public static class CrossFilePicker
    {
        public static IFilePicker Current { get; } = new FilePickerImplementation();
    }

    public class FilePickerImplementation : IFilePicker
    {
        // Answers the path the user chose, or null when the pick is cancelled.
        public static Func<Task<string>> ChooseFile { get; set; }

        public async Task<FileData> PickFile()
        {
            Func<Task<string>> choose = ChooseFile;
            string path = choose == null ? null : await choose();
            if (path == null)
                return null;
            return new FileData(path, Path.GetFileName(path), File.ReadAllBytes(path));
        }
    }
}
