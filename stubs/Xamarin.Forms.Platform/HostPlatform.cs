// Stand-in for the Android platform under Xamarin.Forms (replaces Forms.Init and the platform's renderers): the UI thread, Device.PlatformServices, the system resources and the dialogs, on the host.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.StandIn
{
    /// <summary>
    /// One UI thread, as on Android: work posted with Device.BeginInvokeOnMainThread and the
    /// continuations of the pages' awaits run on it, one after another. Alerts and action sheets the
    /// pages display wait in <see cref="NextDialog"/> until the host (the user) answers them.
    /// </summary>
    public sealed class HostPlatform : IPlatformServices, ISystemResourcesProvider
    {
        private static HostPlatform current;
        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        private readonly Channel<Dialog> dialogs = Channel.CreateUnbounded<Dialog>();
        private readonly Thread thread;

        private HostPlatform()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        /// <summary>What Forms.Init does on a device; once per process.</summary>
        public static HostPlatform Init()
        {
            lock (typeof(HostPlatform))
            {
                if (current != null) return current;
                current = new HostPlatform();
                Device.PlatformServices = current;
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(current);
                MessagingCenter.Subscribe<Page, AlertArguments>(current, "Xamarin.SendAlert", (page, a) =>
                    current.dialogs.Writer.TryWrite(new Dialog(a.Title, a.Message, new[] { a.Accept, a.Cancel }, b => a.SetResult(b == a.Accept))));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(current, "Xamarin.ShowActionSheet", (page, a) =>
                    current.dialogs.Writer.TryWrite(new Dialog(a.Title, null, a.Buttons.Append(a.Destruction).Append(a.Cancel), a.SetResult)));
                return current;
            }
        }

        /// <summary>
        /// What LoadApplication does on a device, called on the UI thread: the app's pages get their
        /// renderers, pages added later get theirs as they come. A page without one keeps its
        /// dialogs pending; the renderers here draw nothing.
        /// </summary>
        public void LoadApplication(Application app)
        {
            app.DescendantAdded += (sender, e) => Render(e.Element);
            Render(app);
        }

        private static void Render(Element element)
        {
            if (element is Page page) page.IsPlatformEnabled = true;
            foreach (Element child in ((IElementController)element).LogicalChildren) Render(child);
        }

        /// <summary>Runs the work on the UI thread and hands back its result.</summary>
        public Task<T> Run<T>(Func<T> work)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            queue.Add(() =>
            {
                try { done.SetResult(work()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task;
        }

        public Task Run(Action work)
        {
            return Run(() => { work(); return true; });
        }

        /// <summary>The next dialog a page shows, in the order shown; fails after 20 s without one.</summary>
        public async Task<Dialog> NextDialog()
        {
            using (var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(20)))
                return await dialogs.Reader.ReadAsync(timeout.Token);
        }

        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(new UiContext(this));
            foreach (Action work in queue.GetConsumingEnumerable())
            {
                // An exception that escapes a handler would end the app on a device; here it is
                // reported and the UI thread goes on, so the host sees what happened.
                try { work(); }
                catch (Exception e) { Console.Error.WriteLine("UI thread: " + e); }
            }
        }

        public bool IsInvokeRequired => Thread.CurrentThread != thread;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action)
        {
            queue.Add(action);
        }

        public Assembly[] GetAssemblies()
        {
            return AppDomain.CurrentDomain.GetAssemblies();
        }

        /// <summary>Android's font sizes for the named sizes.</summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Medium: return 17;
                case NamedSize.Large: return 22;
                case NamedSize.Caption: return 12;
                case NamedSize.Body:
                case NamedSize.Subtitle: return 16;
                case NamedSize.Title: return 24;
                case NamedSize.Header: return 96;
                default: return 14;
            }
        }

        /// <summary>The app sets no system styles; it gets an empty dictionary to add to.</summary>
        public IResourceDictionary GetSystemResources()
        {
            return new ResourceDictionary();
        }

        /// <summary>The device runs in light mode (no night mode on the host).</summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        /// <summary>Device.OpenUri: as on Android, the address goes to the host's other apps, as Launcher's do.</summary>
        public void OpenUriAction(Uri uri) => IXVONIX.Launcher.OpenAsync(uri.AbsoluteUri);
        public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
        public Ticker CreateTicker() => throw new NotSupportedException();
        public string GetHash(string input) => throw new NotSupportedException();
        public string GetMD5Hash(string input) => throw new NotSupportedException();
        public Color GetNamedColor(string name) => throw new NotSupportedException();
        public Task<System.IO.Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void QuitApplication() => throw new NotSupportedException();
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();

        private sealed class UiContext : SynchronizationContext
        {
            private readonly HostPlatform platform;

            public UiContext(HostPlatform platform)
            {
                this.platform = platform;
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                platform.queue.Add(() => d(state));
            }
        }
    }

    /// <summary>An alert or action sheet on screen; the user answers it with one of its buttons.</summary>
    public sealed class Dialog
    {
        private readonly Action<string> answer;

        internal Dialog(string title, string message, System.Collections.Generic.IEnumerable<string> buttons, Action<string> answer)
        {
            Title = title;
            Message = message;
            Buttons = buttons.Where(b => b != null).ToArray();
            this.answer = answer;
        }

        public string Title { get; }

        public string Message { get; }

        /// <summary>The buttons, the cancel button last.</summary>
        public string[] Buttons { get; }

        public void Answer(string button)
        {
            if (!Buttons.Contains(button)) throw new ArgumentException("The dialog has no button " + button);
            answer(button);
        }
    }
}
