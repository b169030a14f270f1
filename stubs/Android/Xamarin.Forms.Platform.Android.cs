// Stand-in for Xamarin.Forms' Android platform: Forms.Init, the activity that loads the app and the web view
// renderer, on top of the real Xamarin.Forms core.
using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using AWebView = Android.Webkit.WebView;

namespace Xamarin.Forms
{
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new PlatformServices();
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new PlatformServices());
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        class PlatformServices : IPlatformServices, ISystemResourcesProvider
        {
            public string RuntimePlatform => Device.Android;
            /// <summary>
            /// Runs the action at once on the calling thread, where Xamarin.Forms posts it to the
            /// Android main thread.
            /// </summary>
            public void BeginInvokeOnMainThread(Action action) => action();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public void OpenUriAction(Uri uri) => Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri.OriginalString)));
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
            public bool IsInvokeRequired => throw new NotSupportedException();
            public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
            public Ticker CreateTicker() => throw new NotSupportedException();
            public string GetHash(string input) => throw new NotSupportedException();
            public string GetMD5Hash(string input) => throw new NotSupportedException();
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => throw new NotSupportedException();
            public Color GetNamedColor(string name) => throw new NotSupportedException();
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void StartTimer(TimeSpan interval, Func<bool> callback) => throw new NotSupportedException();
            public void QuitApplication() => throw new NotSupportedException();
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public class ElementChangedEventArgs<TElement> : EventArgs { }

    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public AWebView Browser { get; private set; }

        /// <summary>
        /// Only turns alerts into dialogs and wires a web view that is the main page's direct
        /// content; Xamarin.Forms renders the whole page tree.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            var page = application.MainPage;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (sender, alert) =>
                new global::Android.App.AlertDialog.Builder(this).SetTitle(alert.Title).SetMessage(alert.Message)
                    .SetPositiveButton(alert.Accept, (s, e) => alert.SetResult(true))
                    .SetNegativeButton(alert.Cancel, (s, e) => alert.SetResult(false)).Show(), page);
            page.IsPlatformEnabled = true;
            if ((page as ContentPage)?.Content is WebView webView)
            {
                var renderer = Registrar.Registered.GetHandlerForObject<WebViewRenderer>(webView, this);
                Browser = renderer.Control;
                renderer.SetElement(webView);
            }
        }
    }

    public class WebViewRenderer : IRegisterable
    {
        WebView element;

        public WebViewRenderer(Context context)
        {
            Context = context;
            Control = new AWebView(context) { Navigating = SendNavigating };
        }

        public Context Context { get; }
        public AWebView Control { get; }
        protected virtual void OnElementChanged(ElementChangedEventArgs<WebView> e) { }

        internal void SetElement(WebView webView)
        {
            element = webView;
            OnElementChanged(new ElementChangedEventArgs<WebView>());
            webView.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == WebView.SourceProperty.PropertyName)
                    Load();
            };
            Load();
        }

        /// <summary>
        /// Only URL sources load in this stub; any other source fails the cast, while Xamarin.Forms
        /// also renders HTML sources.
        /// </summary>
        void Load() => Control.LoadUrl(((UrlWebViewSource)element.Source).Url);

        bool SendNavigating(string url)
        {
            var args = new WebNavigatingEventArgs(WebNavigationEvent.NewPage, new UrlWebViewSource { Url = url }, url);
            ((IWebViewController)element).SendNavigating(args);
            return args.Cancel;
        }
    }
}
