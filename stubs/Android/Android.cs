// Stand-in for Android (Mono.Android) and its Java types: only the members eHRDroid calls. What the system
// would show or start is printed, one line each, and kept in Context.Screen for the phone host and the tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Content.PM;

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string Camera = "android.permission.CAMERA";
            public const string AccessFineLocation = "android.permission.ACCESS_FINE_LOCATION";
            public const string AccessCoarseLocation = "android.permission.ACCESS_COARSE_LOCATION";
        }
    }
}

namespace Android.App
{
    public class ActivityAttribute : Attribute
    {
        public string Label, Icon, Theme;
        public bool MainLauncher;
        public ConfigChanges ConfigurationChanges;
    }

    public enum Result { Canceled = 0, Ok = -1 }

    public static class Application
    {
        public static Context Context { get; } = new Context();
    }

    public class Activity : Context
    {
        int requestCode;
        (int Code, string[] Permissions) prompt;
        public Intent Started { get; private set; }

        protected virtual void OnCreate(Android.OS.Bundle savedInstanceState) { }
        protected virtual void OnResume() { }
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults) { }

        /// <summary>
        /// Only records the intent and request code and prints them; Android would start the
        /// activity, and here a result arrives only when Return is called.
        /// </summary>
        public void StartActivityForResult(Intent intent, int requestCode)
        {
            (Started, this.requestCode) = (intent, requestCode);
            Show($"activity for result {requestCode}: {intent}");
        }

        /// <summary>
        /// Keeps a single pending prompt, so a second request before an answer replaces the first;
        /// Android shows its own system dialog instead.
        /// </summary>
        public void RequestPermissions(string[] permissions, int requestCode)
        {
            prompt = (requestCode, permissions);
            Show("system asks: " + string.Join(", ", permissions));
        }

        public static Activity LaunchMain(Assembly app)
        {
            Screen.Clear();
            AlertDialog.Shown.Clear();
            var activity = (Activity)Activator.CreateInstance(app.GetTypes().First(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
            activity.OnCreate(null);
            activity.OnResume();
            return activity;
        }

        public void Return(Result resultCode, Intent data)
        {
            OnActivityResult(requestCode, resultCode, data);
            OnResume();
        }

        public void AnswerPrompt(bool allow)
        {
            if (allow)
                Granted.UnionWith(prompt.Permissions);
            OnRequestPermissionsResult(prompt.Code, prompt.Permissions, prompt.Permissions.Select(p => allow ? Permission.Granted : Permission.Denied).ToArray());
        }
    }

    public class AlertDialog
    {
        public static readonly List<AlertDialog> Shown = new List<AlertDialog>();
        string title, message;
        readonly List<(string Text, int Which, EventHandler<DialogClickEventArgs> Handler)> choices = new List<(string, int, EventHandler<DialogClickEventArgs>)>();

        public void Show()
        {
            Shown.Add(this);
            Context.Show($"dialog: {title} | {message} | {string.Join(" / ", choices.Select(c => c.Text))}");
        }

        public static bool Tap(string text)
        {
            var dialog = Shown.LastOrDefault(d => d.choices.Any(c => c.Text == text));
            if (dialog == null)
                return false;
            Shown.Remove(dialog);
            var choice = dialog.choices.First(c => c.Text == text);
            choice.Handler?.Invoke(dialog, new DialogClickEventArgs { Which = choice.Which });
            return true;
        }

        public event EventHandler CancelEvent;

        public void Cancel()
        {
            Shown.Remove(this);
            CancelEvent?.Invoke(this, EventArgs.Empty);
        }

        public class Builder : IDisposable
        {
            readonly AlertDialog dialog = new AlertDialog();
            public Builder(Context context) { }
            public Builder SetTitle(string title) { dialog.title = title; return this; }
            public Builder SetMessage(string message) { dialog.message = message; return this; }
            public Builder SetItems(string[] items, EventHandler<DialogClickEventArgs> handler)
            {
                dialog.choices.AddRange(items.Select((item, i) => (item, i, handler)));
                return this;
            }
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Add(text, -1, handler);
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Add(text, -2, handler);
            Builder Add(string text, int which, EventHandler<DialogClickEventArgs> handler)
            {
                if (text != null)
                    dialog.choices.Add((text, which, handler));
                return this;
            }
            public AlertDialog Create() => dialog;
            public AlertDialog Show() { dialog.Show(); return dialog; }
            public void Dispose() { }
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public static readonly List<string> Screen = new List<string>();
        public readonly HashSet<string> Granted = new HashSet<string>();

        internal static void Show(string line)
        {
            Console.WriteLine(line);
            Screen.Add(line);
        }

        /// <summary>
        /// Reads the package attribute from Properties/AndroidManifest.xml beside the build output
        /// on each call, where Android takes the name from the installed package.
        /// </summary>
        public string PackageName => XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "AndroidManifest.xml")).Root.Attribute("package").Value;
        public void StartActivity(Intent intent) => Show("activity: " + intent);
        public void SendBroadcast(Intent intent) => Show("broadcast: " + intent);
    }

    [Flags]
    public enum ActivityFlags { GrantReadUriPermission = 1, GrantWriteUriPermission = 2 }

    public class DialogClickEventArgs : EventArgs
    {
        public int Which { get; set; }
    }

    public class Intent
    {
        public const string ActionView = "android.intent.action.VIEW";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionMediaScannerScanFile = "android.intent.action.MEDIA_SCANNER_SCAN_FILE";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraMimeTypes = "android.intent.extra.MIME_TYPES";

        readonly string action;
        string type;
        ActivityFlags flags;
        readonly List<string> categories = new List<string>();

        public Intent(string action, Android.Net.Uri data = null) { this.action = action; Data = data; }
        public Android.Net.Uri Data { get; private set; }
        public string DataString => Data?.ToString();
        public Dictionary<string, object> Extras { get; } = new Dictionary<string, object>();

        public void AddCategory(string category) => categories.Add(category);
        public void SetType(string type) => this.type = type;
        public void SetData(Android.Net.Uri data) => Data = data;
        public void SetFlags(ActivityFlags flags) => this.flags = flags;
        public void AddFlags(ActivityFlags flags) => this.flags |= flags;
        public void PutExtra(string name, object value) => Extras[name] = value;

        public static Intent CreateChooser(Intent target, string title)
        {
            var chooser = new Intent("android.intent.action.CHOOSER");
            chooser.PutExtra("android.intent.extra.INTENT", target);
            chooser.PutExtra("android.intent.extra.TITLE", title);
            return chooser;
        }

        public override string ToString() => string.Join(" ", new object[] { action, Data, type, flags == 0 ? null : "flags=" + flags }
            .Concat(categories).Concat(Extras.Select(e => $"{e.Key}=[{(e.Value is string[] a ? string.Join(",", a) : e.Value)}]")).Where(x => x != null));
    }
}

namespace Android.Content.PM
{
    public enum Permission { Denied = -1, Granted = 0 }

    [Flags]
    public enum ConfigChanges { Orientation = 0x80, ScreenLayout = 0x100, UiMode = 0x200, ScreenSize = 0x400, SmallestScreenSize = 0x800 }
}

namespace Android.Net
{
    public class Uri : Java.Lang.Object
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public static Uri Parse(string uriString) => new Uri(uriString);
        public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(file.Path).AbsoluteUri);
        public override string ToString() => text;
    }
}

namespace Android.OS
{
    public class Bundle { }

    public static class Environment
    {
        public const string DirectoryPictures = "Pictures";
        /// <summary>
        /// Points at a phone-storage folder under the machine's temp directory rather than the
        /// device's shared storage.
        /// </summary>
        public static Java.IO.File GetExternalStoragePublicDirectory(string type) => new Java.IO.File(Path.Combine(Path.GetTempPath(), "phone-storage", type));
    }

    public static class StrictMode
    {
        /// <summary>
        /// Ignores the policy, which Android would apply to the process.
        /// </summary>
        public static void SetVmPolicy(VmPolicy policy) { }

        public sealed class VmPolicy
        {
            public class Builder
            {
                public VmPolicy Build() => new VmPolicy();
            }
        }
    }
}

namespace Android.Provider
{
    public static class MediaStore
    {
        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";
    }

    public static class Settings
    {
        public const string ActionApplicationDetailsSettings = "android.settings.APPLICATION_DETAILS_SETTINGS";
    }
}

namespace Android.Runtime
{
    public class GeneratedEnumAttribute : Attribute { }
}

namespace Java.IO
{
    public class File : Java.Lang.Object
    {
        public File(string path) { Path = path; }
        public File(File parent, string child) : this(System.IO.Path.Combine(parent.Path, child)) { }
        public string Path { get; }
        /// <summary>
        /// True only for directories here; Java's File.exists is also true for plain files.
        /// </summary>
        public bool Exists() => Directory.Exists(Path);
        /// <summary>
        /// Also true when the folder already existed, whereas Java's mkdirs returns false then.
        /// </summary>
        public bool Mkdirs() => Directory.CreateDirectory(Path).Exists;
    }
}

namespace Java.Lang
{
    public class Object
    {
        Object[] items;
        public static implicit operator Object(Object[] items) => items == null ? null : new Object { items = items };
        public override string ToString() => items == null ? base.ToString() : string.Join(" ", items.Select(i => i?.ToString() ?? "null"));
    }
}
