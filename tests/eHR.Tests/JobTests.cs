using Android.Content;
using eHR.Droid;
using Xunit;

namespace eHR.Tests
{
    public class JobTests
    {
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
    }
}
