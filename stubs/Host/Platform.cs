// Stand-in for the phone: Xamarin.Forms' platform services (a main-thread queue, timers, text
// sizes), the system resources, and the app's platform hooks that the Android head registers.
// Nothing here draws; Screen.cs shows the pages as text.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using BracketMaster.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace BracketMaster.Host
{
    /// <summary>
    /// The main thread: work posted from anywhere runs, in order, when the host pumps it.
    /// </summary>
    public class MainThread : SynchronizationContext
    {
        readonly ConcurrentQueue<Action> queue = new ConcurrentQueue<Action>();
        int pendingTimers;

        public int ThreadId { get; set; }

        public override void Post(SendOrPostCallback d, object state) => queue.Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state) => d(state);

        public void Enqueue(Action action) => queue.Enqueue(action);

        public void AddTimer(TimeSpan interval, Func<bool> callback)
        {
            Interlocked.Increment(ref pendingTimers);
            Task.Delay(interval).ContinueWith(_ => queue.Enqueue(() =>
            {
                Interlocked.Decrement(ref pendingTimers);
                if (callback())
                    AddTimer(interval, callback);
            }));
        }

        /// <summary>
        /// Runs queued work until nothing has been queued for a while and, where given, until
        /// busy() turns false. Timers that repeat forever don't hold it up past the timeout.
        /// </summary>
        public void Pump(Func<bool> busy = null, int timeoutMs = 120000)
        {
            var previous = Current;
            SetSynchronizationContext(this);
            try
            {
                var started = DateTime.UtcNow;
                var quietSince = DateTime.UtcNow;
                while ((DateTime.UtcNow - started).TotalMilliseconds < timeoutMs)
                {
                    if (queue.TryDequeue(out Action action))
                    {
                        action();
                        quietSince = DateTime.UtcNow;
                        continue;
                    }
                    bool waiting = pendingTimers > 0 || (busy != null && busy());
                    if (!waiting && (DateTime.UtcNow - quietSince).TotalMilliseconds > 150)
                        return;
                    Thread.Sleep(5);
                }
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }
    }

    public class PlatformServices : IPlatformServices
    {
        readonly MainThread mainThread;

        public PlatformServices(MainThread mainThread)
        {
            this.mainThread = mainThread;
        }

        public bool IsInvokeRequired => Environment.CurrentManagedThreadId != mainThread.ThreadId;

        public string RuntimePlatform => Device.Android;

        /// <summary>
        /// Always reports the light theme, where an Android phone follows its system setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public void BeginInvokeOnMainThread(Action action) => mainThread.Enqueue(action);

        public Ticker CreateTicker() => new HostTicker(mainThread);

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input)
        {
            using (var md5 = MD5.Create())
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(input))).Replace("-", "");
        }

        /// <summary>
        /// Gives fixed sizes for every named size; the target element type and useOldSizes are
        /// ignored.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 20;
                case NamedSize.Title: return 24;
                default: return 14;
            }
        }

        /// <summary>
        /// Every name gives Color.Default; no system color is looked up.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// Gives an empty stream for any URI and fetches nothing, where Android downloads the
        /// resource.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
            Task.FromResult<Stream>(new MemoryStream());

        /// <summary>
        /// No isolated storage here: any call throws.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        /// <summary>
        /// Only prints the URI; nothing is opened.
        /// </summary>
        public void OpenUriAction(Uri uri) => Console.WriteLine($"[opens {uri}]");

        /// <summary>
        /// Quitting does nothing, so the process keeps running.
        /// </summary>
        public void QuitApplication()
        {
        }

        public void StartTimer(TimeSpan interval, Func<bool> callback) => mainThread.AddTimer(interval, callback);

        /// <summary>
        /// Sizes text as a phone would roughly draw it: about half the font size a character,
        /// wrapped to the width it is given.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            string text = null;
            double fontSize = 14;
            double padding = 0;
            switch (view)
            {
                case Label label:
                    text = label.FormattedText?.ToString() ?? label.Text;
                    fontSize = label.FontSize;
                    break;
                case Button button:
                    text = button.Text;
                    fontSize = button.FontSize;
                    padding = 16;
                    break;
                case Entry entry:
                    text = string.IsNullOrEmpty(entry.Text) ? entry.Placeholder : entry.Text;
                    padding = 12;
                    break;
                case SearchBar searchBar:
                    text = string.IsNullOrEmpty(searchBar.Text) ? searchBar.Placeholder : searchBar.Text;
                    padding = 48;
                    break;
                case Picker picker:
                    text = picker.SelectedItem?.ToString() ?? picker.Title;
                    padding = 24;
                    break;
                case CheckBox _:
                    return new SizeRequest(new Size(32, 32));
                case Image _:
                    return new SizeRequest(new Size(24, 24));
                default:
                    return new SizeRequest(new Size(40, 40));
            }
            if (fontSize <= 0)
                fontSize = 14;
            double charWidth = fontSize * 0.55;
            double lineHeight = fontSize * 1.3;
            double width = (text ?? string.Empty).Length * charWidth + padding;
            int lines = 1;
            if (!double.IsInfinity(widthConstraint) && widthConstraint > 0 && width > widthConstraint && view is Label)
            {
                // Example: a 20-character label at font size 14 has char width 7.7 and width 154;
                // in a width constraint of 100 it wraps to Ceiling(1.54) = 2 lines of 18.2 each.
                lines = (int)Math.Ceiling(width / widthConstraint);
                width = widthConstraint;
            }
            return new SizeRequest(new Size(width, lines * lineHeight + padding / 2), new Size(Math.Min(width, 40), lineHeight));
        }
    }

    class HostTicker : Ticker
    {
        readonly MainThread mainThread;
        Timer timer;

        public HostTicker(MainThread mainThread)
        {
            this.mainThread = mainThread;
        }

        protected override void EnableTimer()
        {
            timer = new Timer(_ => mainThread.Enqueue(() => SendSignals()), null, 16, 16);
        }

        protected override void DisableTimer()
        {
            timer?.Dispose();
            timer = null;
        }
    }

    class PhoneDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(Screen.Width * 2.625, Screen.Height * 2.625);

        public override Size ScaledScreenSize => new Size(Screen.Width, Screen.Height);

        public override double ScalingFactor => 2.625;
    }

    public class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// Interstitial ads are not rebuilt: loading and showing one only say so.
    /// </summary>
    public class AdvertInterstitial : IAdvertInterstitial
    {
        public void Load(string adUnit) => Console.WriteLine("[an interstitial ad would load]");

        public void Show() => Console.WriteLine("[an interstitial ad would show]");
    }

    public class StoreOpener : IOpenStore
    {
        public Task<bool> OpenStore()
        {
            Console.WriteLine("[opens the store page]");
            return Task.FromResult(true);
        }
    }

    public class BaseUrl : IBaseUrl
    {
        public string Get() => "file:///android_asset/";
    }
}
