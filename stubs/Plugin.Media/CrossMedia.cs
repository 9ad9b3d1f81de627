// Stand-in for the Xam.Plugin.Media package: the gallery and the camera await MediaImplementation.ChooseFile
// (set by the Device, answered by its `attach <path>` command) and hand back that file; null = cancelled.
using System;
using System.IO;
using System.Threading.Tasks;

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }

        Task<bool> Initialize();
        Task<MediaFile> PickPhotoAsync();
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
    }

    public class MediaFile
    {
        private readonly byte[] data;

        internal MediaFile(string path, byte[] data)
        {
            Path = path;
            this.data = data;
        }

        public string Path { get; }

        // A new stream over the photo's bytes on every call.
        public Stream GetStream() => new MemoryStream(data, false);
    }
}

namespace Plugin.Media
{
    using Plugin.Media.Abstractions;

    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();
    }

    public class MediaImplementation : IMedia
    {
        // Answers the path of the photo the user chose or took, or null when cancelled.
        public static Func<Task<string>> ChooseFile { get; set; }

        public bool IsCameraAvailable => true;

        public bool IsTakePhotoSupported => true;

        public Task<bool> Initialize() => Task.FromResult(true);

        public Task<MediaFile> PickPhotoAsync() => Choose();

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) => Choose();

        private static async Task<MediaFile> Choose()
        {
            Func<Task<string>> choose = ChooseFile;
            string path = choose == null ? null : await choose();
            if (path == null)
                return null;
            return new MediaFile(path, File.ReadAllBytes(path));
        }
    }
}
