/*
 * Watches the page's web view for two kinds of download links. When a URL contains either marker,
 * the device opens it, an alert reports success or the exception message, and the view is sent
 * back to the matching menu page.
 */
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eHR
{
    public partial class MainPage : ContentPage
    {


        public MainPage()
        {
            InitializeComponent();




            WebBrowser.Navigating += Webview_Navigating;

        }

        private void Webview_Navigating(System.Object sender, WebNavigatingEventArgs e)
        {
            var uri = new Uri(e.Url);

            // The check is a case-sensitive substring match on the whole URL, so the marker may
            // appear anywhere, including the query string.
            if (e.Url.Contains("AttReport_MonthlyAttendanceStaffNew_download"))
            {

                try {

                    Device.OpenUri(uri);
                    DisplayAlert("File status", "File has been downloaded", "OK");

                    // Setting Source starts a new navigation, which passes through this handler
                    // again.
                    WebBrowser.Source = "https://portal.example/attendancereport_menu.html";

                } catch (Exception ex) { 
                    DisplayAlert("File status", ex.Message, "OK");
                }

            } else if (e.Url.Contains("PayslipResult_download"))
            {

                try
                {

                    Device.OpenUri(uri);
                    DisplayAlert("File status", "File has been downloaded", "OK");

                    WebBrowser.Source = "https://portal.example/payslip.html";
                }
                catch (Exception ex)
                {
                    DisplayAlert("File status", ex.Message, "OK");
                }
            }

        }

    }
}
