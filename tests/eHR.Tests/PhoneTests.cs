/*
 * Runs the eHR app on the stub phone: each test launches the main activity afresh with
 * Phone.Start, types the same commands a user would, then checks the lines the stubs printed to
 * Context.Screen. Launch clears Screen and the shown dialogs and builds a new activity with an
 * empty Granted set, so no test sees another's lines or grants. Screen is static and shared, so
 * these tests depend on running one at a time, as xUnit does within one class.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Android.Content;
using Android.Provider;
using eHR.Droid;
using Xunit;

namespace eHR.Tests
{
    public class PhoneTests
    {
        const string Downloaded = "dialog: File status | File has been downloaded | OK";

        /// <summary>
        /// The first line after launch is the portal page load (the first test shows it is the only
        /// one), so expectations here list only what the commands caused.
        /// </summary>
        static void ScreenAfterLaunch(params string[] lines) => Assert.Equal(lines, Context.Screen.Skip(1));

        [Fact]
        public void LaunchLoadsThePortalInTheConfiguredWebView()
        {
            Phone.Start();

            var browser = Phone.Activity.Browser;
            Assert.Equal("https://portal.example/index.html", browser.Url);
            var settings = browser.Settings;
            Assert.True(settings.JavaScriptEnabled && settings.AllowFileAccess && settings.AllowContentAccess && settings.DomStorageEnabled
                && settings.GeolocationEnabled && settings.SupportMultipleWindows);
            Assert.IsType<MyWebClient>(browser.WebChromeClient);
            Assert.Equal(new[] { "page: https://portal.example/index.html" }, Context.Screen);
        }

        [Fact]
        public void AttendanceReportOpensInTheSystemAndReturnsToTheMenu()
        {
            Phone.Start();
            var report = "https://portal.example/reports/AttReport_MonthlyAttendanceStaffNew_download?month=2026-11";
            Phone.Do("link " + report);

            // No page line for the report: the app's navigation handler cancels it, sends a VIEW
            // intent, shows the download dialog and loads the attendance menu instead.
            ScreenAfterLaunch("activity: android.intent.action.VIEW " + report, Downloaded, "page: https://portal.example/attendancereport_menu.html");
            Assert.Equal("https://portal.example/attendancereport_menu.html", Phone.Activity.Browser.Url);
        }

        [Fact]
        public void PayslipOpensInTheSystemAndReturnsToPayslipsButAnOrdinaryLinkJustLoads()
        {
            Phone.Start();
            Phone.Do("link https://portal.example/leave.html");
            Phone.Do("link https://portal.example/PayslipResult_download?month=11");

            ScreenAfterLaunch("page: https://portal.example/leave.html", "activity: android.intent.action.VIEW https://portal.example/PayslipResult_download?month=11",
                Downloaded, "page: https://portal.example/payslip.html");
            Assert.Equal("https://portal.example/payslip.html", Phone.Activity.Browser.Url);
        }
    
        [Fact]
        public void GalleryPickReachesThePageAndBackingOutFreesTheInput()
        {
            Phone.Start();
            Phone.Do("file image/*");
            Phone.Do("tap Select Gallery");
            Phone.Do("pick content://media/external/images/media/7");
            Phone.Do("file image/*");
            Phone.Do("tap Select Gallery");
            Phone.Do("back");
            Phone.Do("file image/*");
            Phone.Do("dismiss");

            // Request code 1; the GET_CONTENT intent sits as an extra inside the CHOOSER intent,
            // so its whole text appears in brackets.
            var chooser = "activity for result 1: android.intent.action.CHOOSER android.intent.extra.INTENT=[android.intent.action.GET_CONTENT image/* "
                + "android.intent.category.OPENABLE android.intent.extra.MIME_TYPES=[image/*]] android.intent.extra.TITLE=[File Chooser]";
            var dialog = "dialog: Add attachment |  | Select Gallery / Take photo";
            // Each chooser gets exactly one answer: the picked URI, then null after back
            // (ParseResult with Canceled), then null when the dialog is dismissed without starting
            // any activity.
            ScreenAfterLaunch(dialog, chooser, "page gets: content://media/external/images/media/7", dialog, chooser, "page gets: null", dialog, "page gets: null");
        }

        [Fact]
        public void CameraPhotoAfterThePermissionPromptReachesThePageAsItsFileUri()
        {
            // With no test context the awaited permission answer goes on at once.
            SynchronizationContext.SetSynchronizationContext(null);
            Phone.Start();
            Phone.Do("file image/*");
            Phone.Do("tap Take photo");
            // Denying leaves Granted empty, so no camera starts and the page is answered with
            // null.
            Phone.Do("deny");
            Assert.Equal("page gets: null", Context.Screen.Last());
            Phone.Do("file image/*");
            Phone.Do("tap Take photo");
            // The app asks again because the earlier denial granted nothing.
            Assert.Equal("system asks: android.permission.CAMERA", Context.Screen.Last());
            Phone.Do("allow");
            var output = (Android.Net.Uri)Phone.Activity.Started.Extras[MediaStore.ExtraOutput];
            Phone.Do("shoot");

            var photo = new System.Uri(output.ToString()).LocalPath;
            // 36 characters match a GUID with hyphens, so each photo gets a fresh name under the
            // Pictures/eHR folder of the stub storage.
            Assert.Matches(@"Pictures/eHR/ehr_[0-9a-f-]{36}\.jpg$", photo);
            Assert.True(File.Exists(photo));
            // Screen[^3] is the capture intent with request code 0, printed before shoot added the
            // last two lines.
            Assert.StartsWith("activity for result 0: android.media.action.IMAGE_CAPTURE", Context.Screen[^3]);
            Assert.Equal(new[] { "broadcast: android.intent.action.MEDIA_SCANNER_SCAN_FILE " + output, "page gets: " + output }, Context.Screen.TakeLast(2));
        }
    
        [Fact]
        public void CameraRequestIsGrantedForVideoCapture()
        {
            Phone.Start();
            Phone.Do("camera https://portal.example/");
            Phone.Do("camera https://other.example");

            // The portal origin is granted video capture, while any other origin is denied.
            ScreenAfterLaunch("page granted: android.webkit.resource.VIDEO_CAPTURE", "page denied: https://other.example");
        }

        [Fact]
        public void LocationIsAllowedAndOnlyAnAppWithoutPermissionLeadsToItsSettings()
        {
            Phone.Start();
            Phone.Do("location https://portal.example");
            Phone.Do("tap Settings");
            Phone.Do("grant android.permission.ACCESS_FINE_LOCATION");
            Phone.Do("location https://other.example");

            // Without location permission the portal is allowed at once (not retained) and a
            // dialog offers the app's settings; after the grant, another origin is refused with no
            // dialog.
            ScreenAfterLaunch("page location: https://portal.example allow=True retain=False", "dialog: Location | eHR would like to use your location. Please grant access to the location. | Settings / Cancel",
                "activity: android.settings.APPLICATION_DETAILS_SETTINGS package:com.example.ehr",
                "page location: https://other.example allow=False retain=False");
        }
    }
}
