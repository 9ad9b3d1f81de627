// Stand-in for the phone (the Xamarin.Forms platform) and its console: what Forms.Init installs on a phone
// (platform services, device info, ticker, system resources, the store of Application.Properties).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace HeadlessDevice
{
    /// <summary>
    /// Gives Forms what Forms.Init would install on a phone: UI-thread dispatch, timers, a
    /// folder-backed file store, fixed Android-like screen metrics and font sizes, and a properties
    /// file. StartTimer and StopTimers share a generation counter. A tick that was already posted
    /// when StopTimers ran sees a changed generation, so it skips the callback and is not rearmed.
    /// PropertiesStore writes to a temporary file and then moves it over the old one, so a write
    /// that fails leaves the earlier properties in place.
    /// </summary>
    public sealed class PlatformServices : IPlatformServices
    {
        private readonly UiThread ui;
        private readonly string storeFolder;
        private readonly HashSet<Timer> timers = new HashSet<Timer>();
        private int generation;

        public PlatformServices(UiThread ui, string dataDir)
        {
            this.ui = ui;
            storeFolder = Path.Combine(dataDir, "isolated");
        }

        public bool IsInvokeRequired => !ui.IsCurrent;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always Light here, unlike a Forms platform, which reports the phone's current theme.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => ui.Post(_ => action(), null);

        public Ticker CreateTicker() => new StillTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(input));
            return Convert.ToHexString(hash).ToLowerInvariant();
        }

        // The sizes an Android phone gives the named font sizes.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Body: return 16;
                case NamedSize.Header: return 96;
                case NamedSize.Title: return 24;
                case NamedSize.Subtitle: return 16;
                case NamedSize.Caption: return 12;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using var client = new HttpClient();
            var bytes = await client.GetByteArrayAsync(uri, cancellationToken);
            return new MemoryStream(bytes);
        }

        public IIsolatedStorageFile GetUserStoreForApplication() => new FolderStore(storeFolder);

        public void OpenUriAction(Uri uri)
        {
            Xamarin.Essentials.Launcher.Opened.Add(uri.OriginalString);
            Console.WriteLine("open: " + uri.OriginalString);
        }

        // Fires on the UI thread after each interval, again and again while the callback answers true.
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            int startedIn = generation;
            Timer timer = null;
            timer = new Timer(_ => ui.Post(__ =>
            {
                bool again = startedIn == generation && callback();
                lock (timers)
                {
                    if (again)
                        timer.Change(interval, Timeout.InfiniteTimeSpan);
                    else if (timers.Remove(timer))
                        timer.Dispose();
                }
            }, null), null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            lock (timers)
            {
                timers.Add(timer);
                timer.Change(interval, Timeout.InfiniteTimeSpan);
            }
        }

        // A restarted app keeps none of the timers of the one before.
        public void StopTimers()
        {
            generation++;
            lock (timers)
            {
                foreach (var t in timers)
                    t.Dispose();
                timers.Clear();
            }
        }

        public void QuitApplication() => Console.WriteLine("quit: the app asked to close");

        // Nothing is laid out on this phone; a view measures as its requested size.
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            double w = view.WidthRequest > 0 ? view.WidthRequest : 100;
            double h = view.HeightRequest > 0 ? view.HeightRequest : 20;
            return new SizeRequest(new Size(w, h));
        }
    }

    // With no animation clock, every animation jumps to its end.
    public sealed class StillTicker : Ticker
    {
        public override bool SystemEnabled => false;

        protected override void EnableTimer() { }

        protected override void DisableTimer() { }
    }

    public sealed class PhoneInfo : DeviceInfo
    {
        public PhoneInfo()
        {
            CurrentOrientation = DeviceOrientation.Portrait;
        }

        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    public sealed class SystemResources : ISystemResourcesProvider
    {
        /// <summary>
        /// Always an empty dictionary here, unlike a Forms platform, which fills it with the
        /// Device.Styles styles, so dynamic resources bound to those keys stay unset.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    // Keeps Application.Properties in a file of the data folder, as a phone keeps it in the app's storage.
    public sealed class PropertiesStore : IDeserializer
    {
        private readonly string file;

        public PropertiesStore(string dataDir)
        {
            file = Path.Combine(dataDir, "properties.xml");
        }

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            IDictionary<string, object> result = new Dictionary<string, object>();
            if (File.Exists(file))
            {
                using var stream = File.OpenRead(file);
                var read = (Dictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>)).ReadObject(stream);
                if (read != null)
                    result = read;
            }
            return Task.FromResult(result);
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            string temp = file + ".tmp";
            using (var stream = File.Create(temp))
                new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(stream, new Dictionary<string, object>(properties));
            File.Move(temp, file, true);
            return Task.CompletedTask;
        }
    }

    // The app's private file store (Forms caches downloaded images there).
    public sealed class FolderStore : IIsolatedStorageFile
    {
        private readonly string root;

        public FolderStore(string root)
        {
            this.root = root;
            Directory.CreateDirectory(root);
        }

        private string Full(string path) => Path.Combine(root, path.TrimStart('/', '\\'));

        public Task CreateDirectoryAsync(string path)
        {
            Directory.CreateDirectory(Full(path));
            return Task.CompletedTask;
        }

        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));

        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));

        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }
}
