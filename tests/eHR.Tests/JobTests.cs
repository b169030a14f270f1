using System.Linq;
using Android.Content;
using eHR.Droid;
using Xunit;

namespace eHR.Tests
{
    public class JobTests
    {
        const string Downloaded = "dialog: File status | File has been downloaded | OK";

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
    }
}
