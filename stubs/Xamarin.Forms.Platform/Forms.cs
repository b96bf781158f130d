// Stand-in for Xamarin.Forms' Android platform (Forms.Init of Xamarin.Forms.Platform.Android):
// the device services Xamarin.Forms asks the phone for, and the phone's alert dialog.
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        static readonly object alertSubscriber = new object();
        static PhoneServices services;

        // Safe to call again: later calls put the same services back in place.
        public static void Init()
        {
            // Takes no Android Context or Bundle, unlike Xamarin.Forms' Android
            // Forms.Init(Context, Bundle).
            lock (alertSubscriber)
            {
                if (services == null)
                {
                    services = new PhoneServices();
                    DependencyService.Register<ISystemResourcesProvider, PhoneResources>();
                    MessagingCenter.Subscribe<Page, AlertArguments>(alertSubscriber, Page.AlertSignalName, ShowAlert);
                }
                Device.PlatformServices = services;
                Device.Info = services.Info;
                Device.SetIdiom(TargetIdiom.Phone);
            }
        }

        // The person answers with the accept button if there is one, else cancel (false).
        static void ShowAlert(Page page, AlertArguments args)
        {
            string buttons = args.Accept == null ? args.Cancel
                : args.Cancel == null ? args.Accept : args.Accept + " | " + args.Cancel;
            Console.WriteLine($"[alert] {args.Title}: {args.Message} ({buttons})");
            args.Result.TrySetResult(args.Accept != null);
        }
    }

    sealed class PhoneServices : IPlatformServices
    {
        public DeviceInfo Info { get; } = new PhoneInfo();
        public bool IsInvokeRequired => false;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Runs the action at once on the calling thread, and IsInvokeRequired is always false,
        /// where Android posts the action to the main looper; code after the call already sees the
        /// action's effects.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action) => action();
        public Ticker CreateTicker() => new PhoneTicker();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => Hash(SHA256.Create(), input);
        public string GetMD5Hash(string input) => Hash(MD5.Create(), input);
        /// <summary>
        /// Every name gives Color.Default, and GetNativeSize below gives 0 by 0, where Android
        /// looks the colour up and measures the native view.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;
        public void QuitApplication() => Environment.Exit(0);

        // What the phone would open in its browser or maps app.
        public void OpenUriAction(Uri uri) => Console.WriteLine($"[open] {uri}");

        public IIsolatedStorageFile GetUserStoreForApplication() => new PhoneStore();

        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
            new SizeRequest(new Size(0, 0));

        static string Hash(HashAlgorithm algorithm, string input)
        {
            using (algorithm)
            {
                byte[] hash = algorithm.ComputeHash(Encoding.UTF8.GetBytes(input));
                return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
            }
        }

        // Android's text sizes, in device-independent units, by NamedSize (Default .. Caption).
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
            new double[] { 14, 10, 14, 17, 22, 16, 96, 24, 16, 12 }[(int)size];

        public Task<System.IO.Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            new System.Net.Http.HttpClient().GetStreamAsync(uri);

        /// <summary>
        /// The callback runs on a thread-pool thread after each delay, not on the main thread as on
        /// Android; the loop stops once the callback returns false.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Task.Run(async () =>
            {
                do
                {
                    await Task.Delay(interval).ConfigureAwait(false);
                }
                while (callback());
            });
        }
    }

    // The display's frame clock: signals running animations about every 16 ms.
    sealed class PhoneTicker : Ticker
    {
        readonly object gate = new object();
        Timer timer;

        public override int Insert(Func<long, bool> timeout)
        {
            lock (gate)
            {
                return base.Insert(timeout);
            }
        }

        public override void Remove(int handle)
        {
            lock (gate)
            {
                base.Remove(handle);
            }
        }

        public override void Remove(int handle, IDispatcher dispatcher)
        {
            lock (gate)
            {
                base.Remove(handle, dispatcher);
            }
        }

        protected override void EnableTimer()
        {
            lock (gate)
            {
                timer = timer ?? new Timer(Tick, null, 16, 16);
            }
        }

        protected override void DisableTimer()
        {
            lock (gate)
            {
                timer?.Dispose();
                timer = null;
            }
        }

        void Tick(object state)
        {
            // A frame still being handled makes this one pass.
            if (Monitor.TryEnter(gate))
            {
                try
                {
                    SendSignals();
                }
                finally
                {
                    Monitor.Exit(gate);
                }
            }
        }
    }

    // The app's own files (UriImageSource keeps its image cache there): paths in the phone's
    // storage folder, PCLStorage's LocalStorage.
    sealed class PhoneStore : IIsolatedStorageFile
    {
        static string Full(string path) => Path.Combine(PCLStorage.FileSystem.Current.LocalStorage.Path, path);

        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) =>
            OpenFileAsync(path, mode, access, FileShare.Read);

        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    sealed class PhoneInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    // The theme's resources: none beyond Xamarin.Forms' own.
    sealed class PhoneResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
