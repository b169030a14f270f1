/*
 * Replaces the default Android renderer for every Xamarin.Forms WebView. Pages get JavaScript, DOM
 * storage, file and content access, geolocation and multiple windows, and a chrome client answers
 * their permission, geolocation and file-input requests. Camera and location access from the page
 * are granted only to one fixed portal origin. A file input opens a two-choice dialog that starts
 * a gallery or camera picker on MainActivity, whose result handling feeds the chosen URI back
 * through the callback stored in MainActivity.mUploadMessage. The camera path also writes the
 * target file into static fields that MainActivity reads when the photo returns.
 */
using System;
using System.Linq;
using Android.App;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using eHR.Droid;
using Plugin.Permissions.Abstractions;
using static Android.OS.StrictMode;
using Plugin.Permissions;
using Android.Webkit;

[assembly: ExportRenderer(typeof(Xamarin.Forms.WebView), typeof(GeoWebViewRenderer))]
namespace eHR.Droid
{
    /// <summary>
    /// Registered by the assembly attribute above, so it renders every Xamarin.Forms WebView in the
    /// app.
    /// </summary>
    public class GeoWebViewRenderer : WebViewRenderer
    {
        public IValueCallback mUploadMessage;
        Android.Content.Context _context;

        /// <summary>
        /// The context is kept because the chrome client uses it as a MainActivity to show dialogs
        /// and start activities for results.
        /// </summary>
        public GeoWebViewRenderer(Android.Content.Context context) : base(context)
        {
            _context = context;
        }
        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.WebView> e)
        {
           
                base.OnElementChanged(e);

                // Control is null until the native WebView exists, so settings are applied only
                // once it does.
                if (Control != null)

                {
                    Control.Settings.JavaScriptEnabled = true;
                    Control.Settings.AllowFileAccess = true;
                    Control.Settings.AllowContentAccess = true;
                    Control.Settings.DomStorageEnabled = true;
                    Control.Settings.SetGeolocationEnabled(true);
                    Control.Settings.SetSupportMultipleWindows(true);
                    Control.CanGoBack();
                    // The client gets the renderer's context cast to MainActivity, which it relies
                    // on to start pickers and to hold the pending upload callback.
                    MyWebClient myWebClient = new MyWebClient(_context as MainActivity);
                    Control.SetWebChromeClient(myWebClient);



                }
            }

       
    }

    /// <summary>
    /// Request codes used here must match those MainActivity.OnActivityResult checks: 0 for the
    /// camera and 1 for the gallery chooser.
    /// </summary>
    public class MyWebClient : WebChromeClient
    {
        static readonly int REQUEST_CAMERA = 0;
     
        public static readonly int PHOTO_REQUEST = 10023;
        static readonly int SELECT_FILE = 1;
        public MainActivity activity;
        static int FILECHOOSER_RESULTCODE = 1;
        /// <summary>
        /// Static so MainActivity can reach the photo file after the camera app returns; each
        /// camera request overwrites both fields.
        /// </summary>
        public static Java.IO.File _file;
        public static Java.IO.File _dir;


        public MyWebClient(MainActivity context)
        {

            activity = context;
        }
        public MyWebClient()
        {
        }
        public override void OnPermissionRequest(PermissionRequest request)
        {

            // Only video capture is granted, and only for the portal origin; a request that also
            // asks for audio gets just video, and any other request is denied outright.
            if (FromPortal(request.Origin.ToString()) && request.GetResources().Contains(PermissionRequest.ResourceVideoCapture))
                request.Grant(new[] { PermissionRequest.ResourceVideoCapture });
            else
                request.Deny();
        }
        static bool FromPortal(string origin) => origin.TrimEnd('/') == "https://portal.example";
        private void CreateDirectoryForPictures()
        {
            // Pictures/eHR in public external storage; Mkdirs also creates any missing parent
            // folders.
            _dir = new Java.IO.File(Android.OS.Environment.GetExternalStoragePublicDirectory(Android.OS.Environment.DirectoryPictures),"eHR");
            if (!_dir.Exists())
            {
                _dir.Mkdirs();
            }
        }
        /// <summary>
        /// Returning true tells the WebView the app will answer filePathCallback itself, so every
        /// path must end by delivering a value or null through mUploadMessage, here on cancel or
        /// later in MainActivity.
        /// </summary>
        public override bool OnShowFileChooser(Android.Webkit.WebView webView, IValueCallback filePathCallback, WebChromeClient.FileChooserParams fileChooserParams)
        {

            var items = new[] { "Select Gallery", "Take photo" };
            this.activity.mUploadMessage = filePathCallback;
            // Answers the page with no files and clears the pending callback so a later chooser
            // starts clean.
            EventHandler cancel = (d, args) =>
            {
                activity.mUploadMessage?.OnReceiveValue(null);
                activity.mUploadMessage = null;
            };

            using (var alert = new AlertDialog.Builder(this.activity))
            {
                alert.SetTitle("Add attachment");
                alert.SetItems(items, async (d, args) =>
                {
                    // Item 0 is the gallery; its result comes back with code 1, which MainActivity
                    // handles as FILE_CHOOSER_RESULT_CODE.
                    if (args.Which == 0)
                    {
                        Android.Content.Intent intent = new Android.Content.Intent(Android.Content.Intent.ActionGetContent);
                        intent.AddCategory(Android.Content.Intent.CategoryOpenable);
                        intent.SetType("image/*");
                        intent.PutExtra(Android.Content.Intent.ExtraMimeTypes, fileChooserParams.GetAcceptTypes());
                        this.activity.StartActivityForResult(Android.Content.Intent.CreateChooser(intent, "File Chooser"), MyWebClient.FILECHOOSER_RESULTCODE);
                    }
                    else if (args.Which == 1)
                    {
                        // The handler is async so the permission check and request can be awaited
                        // inside the click callback.
                        var permissionStatus = await CrossPermissions.Current.CheckPermissionStatusAsync(Permission.Camera);
                        if (permissionStatus == PermissionStatus.Granted)
                        {

                            Android.OS.StrictMode.SetVmPolicy(new VmPolicy.Builder().Build());
                            CreateDirectoryForPictures();
                            // A new GUID per photo gives a unique name such as ehr_<guid>.jpg, so
                            // earlier photos are not overwritten.
                            _file = new Java.IO.File(_dir, String.Format("ehr_{0}.jpg", Guid.NewGuid()));
                            // Stored before launch because MainActivity falls back to this string
                            // when the camera returns no data intent.
                            activity.mCameraPhotoPath = Android.Net.Uri.FromFile(_file).ToString();
                            Android.Content.Intent cameraIntent = new Android.Content.Intent(Android.Provider.MediaStore.ActionImageCapture);
                            cameraIntent.PutExtra(Android.Provider.MediaStore.ExtraOutput, Android.Net.Uri.FromFile(_file));
                            cameraIntent.SetFlags(Android.Content.ActivityFlags.GrantReadUriPermission);
                            cameraIntent.AddFlags(Android.Content.ActivityFlags.GrantWriteUriPermission);

                            // Request code 0 matches MainActivity.REQUEST_CAMERA, which scans the
                            // new file and delivers its URI.
                            activity.StartActivityForResult(cameraIntent, REQUEST_CAMERA);
                        }
                        else
                        {
                            // The permission is requested only when not yet granted; the granted
                            // branch below repeats the camera launch steps above.
                            var permissionResults = await CrossPermissions.Current.RequestPermissionsAsync(Permission.Camera);
                            



                            // If the user declines, the cancel path answers the page with no file
                            // so the input is not left waiting.
                            if (permissionResults[Permission.Camera] == PermissionStatus.Granted)
                            {
                                Android.OS.StrictMode.SetVmPolicy(new VmPolicy.Builder().Build());
                                CreateDirectoryForPictures();
                                _file = new Java.IO.File(_dir, String.Format("ehr_{0}.jpg", Guid.NewGuid()));
                                activity.mCameraPhotoPath = Android.Net.Uri.FromFile(_file).ToString();
                                Android.Content.Intent cameraIntent = new Android.Content.Intent(Android.Provider.MediaStore.ActionImageCapture);
                                cameraIntent.PutExtra(Android.Provider.MediaStore.ExtraOutput, Android.Net.Uri.FromFile(_file));
                                cameraIntent.SetFlags(Android.Content.ActivityFlags.GrantReadUriPermission);
                                cameraIntent.AddFlags(Android.Content.ActivityFlags.GrantWriteUriPermission);

                                activity.StartActivityForResult(cameraIntent, REQUEST_CAMERA);



                            }
                            else
                                cancel(d, args);
                        }
                    }
                });
                // Dismissing the dialog by back or an outside tap raises CancelEvent and runs the
                // same cancel path; choosing an item does not.
                alert.Show().CancelEvent += cancel;
            }
            return true;
        }
        public override void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback)
        {
            // Location is allowed only for the portal origin, and false means the decision is not
            // retained, so the page is asked again next time.
            callback.Invoke(origin, FromPortal(origin), false);

            // Allowing the page is not enough on its own: the app also needs an OS location
            // permission, and if it holds neither, the user is offered the app's settings screen.
            if (!CanAccessLocation())
            {
                    var alert = new Android.App.AlertDialog.Builder(Xamarin.Forms.Forms.Context);

                    alert
                        .SetTitle("Location")
                        .SetMessage("eHR would like to use your location. Please grant access to the location.")
                        .SetPositiveButton("Settings", (sender, args) =>
                        {
                            // Opens this app's details page in system settings, addressed as
                            // package:<package name>.
                            Xamarin.Forms.Forms.Context.StartActivity(new Android.Content.Intent(
                              Android.Provider.Settings.ActionApplicationDetailsSettings,
                              Android.Net.Uri.Parse("package:" + Android.App.Application.Context.PackageName)));
                        })
                        .SetNegativeButton("Cancel", (sender, args) =>
                        {

                            return;
                        });


                    alert.Create().Show();
            }
        }


        private bool CanAccessLocation()
        {
            var context = Forms.Context as Android.App.Activity;

            // Either fine or coarse location counts as access.
            return (AndroidX.Core.Content.ContextCompat.CheckSelfPermission(context, Android.Manifest.Permission.AccessFineLocation) == Android.Content.PM.Permission.Granted
                || AndroidX.Core.Content.ContextCompat.CheckSelfPermission(context, Android.Manifest.Permission.AccessCoarseLocation) == Android.Content.PM.Permission.Granted);
        }

    }



}
