// Stand-in for Android.Webkit: the web view is also the page, and prints what the page gets back.
using System;
using Android.Content;

namespace Android.Webkit
{
    public interface IValueCallback
    {
        void OnReceiveValue(Java.Lang.Object value);
    }

    public class GeolocationPermissions
    {
        public interface ICallback
        {
            void Invoke(string origin, bool allow, bool retain);
        }
    }

    public class PermissionRequest
    {
        public const string ResourceVideoCapture = "android.webkit.resource.VIDEO_CAPTURE";
        public Android.Net.Uri Origin { get; internal set; }
        /// <summary>
        /// Always offers video capture alone in this stub, whatever the page asked for; Android
        /// returns the resources named in the page's actual request.
        /// </summary>
        public string[] GetResources() => new[] { ResourceVideoCapture };
        public void Grant(string[] resources) => Context.Show("page granted: " + string.Join(", ", resources));
        public void Deny() => Context.Show("page denied: " + Origin);
    }

    public class WebChromeClient
    {
        public virtual void OnPermissionRequest(PermissionRequest request) { }
        public virtual bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams) => false;
        public virtual void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback) { }

        public class FileChooserParams
        {
            readonly string[] acceptTypes;
            internal FileChooserParams(string[] acceptTypes) { this.acceptTypes = acceptTypes; }
            public string[] GetAcceptTypes() => acceptTypes;
            public static Android.Net.Uri[] ParseResult(int resultCode, Intent data) =>
                resultCode == (int)Android.App.Result.Ok && data?.Data != null ? new[] { data.Data } : null;
        }
    }

    public class WebSettings
    {
        public bool JavaScriptEnabled, AllowFileAccess, AllowContentAccess, DomStorageEnabled, GeolocationEnabled, SupportMultipleWindows;
        public void SetGeolocationEnabled(bool flag) => GeolocationEnabled = flag;
        public void SetSupportMultipleWindows(bool support) => SupportMultipleWindows = support;
    }

    public class WebView
    {
        internal Func<string, bool> Navigating;
        int loads, pages;

        public WebView(Context context) { }
        public WebSettings Settings { get; } = new WebSettings();
        public WebChromeClient WebChromeClient { get; private set; }
        public string Url { get; private set; }
        /// <summary>
        /// Counts loads here instead of reading the back-forward history as Android does.
        /// </summary>
        public bool CanGoBack() => pages > 1;
        public void SetWebChromeClient(WebChromeClient client) => WebChromeClient = client;

        /// <summary>
        /// Loads synchronously in this stub and prints the URL, whereas Android's WebView starts
        /// the load and returns at once.
        /// </summary>
        public void LoadUrl(string url)
        {
            var load = ++loads;
            if (Navigating?.Invoke(url) == true || load != loads)
                return;
            Url = url;
            pages++;
            Context.Show("page: " + url);
        }

        public void ShowFileChooser(string acceptTypes) => WebChromeClient.OnShowFileChooser(this, new Answer(), new WebChromeClient.FileChooserParams(acceptTypes.Split(',')));
        public void AskLocation(string origin) => WebChromeClient.OnGeolocationPermissionsShowPrompt(origin, new Answer());
        public void AskCamera(string origin) => WebChromeClient.OnPermissionRequest(new PermissionRequest { Origin = Android.Net.Uri.Parse(origin) });

        class Answer : IValueCallback, GeolocationPermissions.ICallback
        {
            public void OnReceiveValue(Java.Lang.Object value) => Context.Show("page gets: " + (value?.ToString() ?? "null"));
            public void Invoke(string origin, bool allow, bool retain) => Context.Show($"page location: {origin} allow={allow} retain={retain}");
        }
    }
}
