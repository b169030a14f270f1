/*
 * Hosts the Xamarin.Forms app and receives the results of the pickers and camera started by the
 * WebView chrome client, passing chosen file URIs back to the page through the pending upload
 * callback. Results are routed by request codes shared with MyWebClient: 0 for the camera and 1
 * for the gallery chooser, plus a path for PHOTO_REQUEST. Each delivery clears its callback so it
 * is answered once. Android calls OnActivityResult before OnResume, so OnResume answers any
 * callback still pending with null.
 */
using System;
using System.Drawing;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Provider;
using Android.Runtime;
using Android.Webkit;
using AndroidX.Core.Content;
using Xamarin.Essentials;

namespace eHR.Droid
{
    /// <summary>
    /// Listing these configuration changes stops the activity from being recreated on rotation or
    /// UI-mode changes, so the WebView and any pending upload callback survive them.
    /// </summary>
    [Activity(Label = "myHRM", Icon = "@mipmap/ic_launcher", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation | Android.Content.PM.ConfigChanges.UiMode | Android.Content.PM.ConfigChanges.ScreenLayout | Android.Content.PM.ConfigChanges.SmallestScreenSize)]

    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        public static MainActivity Instance;
        public static int FCR = 1;
        public static int FILE_CHOOSER_RESULT_CODE = 1;

        /// <summary>
        /// Set by MyWebClient.OnShowFileChooser; holds the page's file-input callback until a
        /// result, a cancel or OnResume answers it.
        /// </summary>
        public IValueCallback mUploadMessage;
        public static IValueCallback mUploadCallbackAboveL;
        static readonly int REQUEST_WRITE_EXTERNAL_STORAGE = 2;
        static readonly int REQUEST_LOCATION = 99;
        public static int PHOTO_REQUEST = 10023;
        static readonly int REQUEST_CAMERA = 0;
        private int REQUEST_CODE_ASK_PERMISSIONS = 123;
        /// <summary>
        /// One-shot hook run on the next activity result and then cleared.
        /// </summary>
        private Action<int, Result, Intent> resultCallbackvalue;
        public static Android.Net.Uri imageUri;
        public string mCameraPhotoPath;
        
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Essentials is set up before Forms and the App, so platform features are ready when
            // shared code starts.
            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            LoadApplication(new App());
        }
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            
            // Forwarded to Xamarin.Essentials so its awaited permission requests can complete.
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
        void onActivityResultAboveL(int requestCode, Result resultCode, Intent data)
        {
            // Acts only for PHOTO_REQUEST with a pending callback; on Ok the page receives
            // imageUri, otherwise null, and the callback is cleared.
            if (requestCode != PHOTO_REQUEST || mUploadCallbackAboveL == null)
            {
                return;
            }
            Android.Net.Uri[] results = null;
            if (resultCode == Result.Ok)
            {
                results = new Android.Net.Uri[] { imageUri };
            }

            mUploadCallbackAboveL.OnReceiveValue(results);
            mUploadCallbackAboveL = null;
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (resultCallbackvalue != null)
            {
                resultCallbackvalue(requestCode, resultCode, data);
                resultCallbackvalue = null;
            }


            // Results other than Ok are not handled here, so OnResume later answers the pending
            // callback with null.
            if (resultCode == Result.Ok)
            {



                if (requestCode == REQUEST_CAMERA)
                {

                    // A media scan broadcast for the new photo lets other apps, such as the
                    // gallery, see it.
                    Intent mediaScanIntent = new Intent(Intent.ActionMediaScannerScanFile);
                    Android.Net.Uri contentUri = Android.Net.Uri.FromFile(MyWebClient._file);
                    mediaScanIntent.SetData(contentUri);
                    this.SendBroadcast(mediaScanIntent);
                    GC.Collect();

                    Android.Net.Uri[] results = null;
                    // Without a data intent, the URI that MyWebClient stored before launching the
                    // camera is used instead.
                    if (data == null)
                    {
                        if (mCameraPhotoPath != null)
                        {
                            results = new Android.Net.Uri[] { Android.Net.Uri.Parse(mCameraPhotoPath) };
                        }
                    }
                    else
                    {
                        String dataString = data.DataString;
                        if (dataString != null)
                        {
                            results = new Android.Net.Uri[] { Android.Net.Uri.Parse(dataString) };
                        }
                    }
                    if (mUploadCallbackAboveL != null)
                    {
                        onActivityResultAboveL(requestCode, resultCode, data);
                        return;
                    }
                    else if (mUploadMessage != null)
                    {
                        mUploadMessage.OnReceiveValue(results);
                        mUploadMessage = null;
                    }
                }
                else if (requestCode == FILE_CHOOSER_RESULT_CODE)
                {
                    if (mUploadMessage == null)
                    {
                        return;
                    }
                    // ParseResult turns the chooser's intent into the URI array the WebView
                    // expects, or null when it carries none.
                    mUploadMessage.OnReceiveValue(Android.Webkit.WebChromeClient.FileChooserParams.ParseResult((int)resultCode, data));
                    mUploadMessage = null;
                }
                else if (requestCode == PHOTO_REQUEST)
                {
                    Android.Net.Uri result = data == null || resultCode != Result.Ok ? null : data.Data;
                    if (mUploadCallbackAboveL != null)
                    {
                        onActivityResultAboveL(requestCode, resultCode, data);
                        return;
                    }
                    else if (mUploadMessage != null)
                    {
                        mUploadMessage.OnReceiveValue(result);
                        mUploadMessage = null;
                    }
                }

            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // A callback still pending on resume is answered with null and cleared; because
            // OnActivityResult runs first, picks that returned Ok have already been delivered by
            // then.
            if (mUploadMessage == null)
                return;
            mUploadMessage.OnReceiveValue(null);
            mUploadMessage = null;

        }

    }
}
