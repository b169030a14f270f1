/*
 * Subclasses WebView without adding any behavior; its constructor is empty.
 */
using Xamarin.Forms;


namespace eHR
{
    public class GeoWebView : WebView {
        public GeoWebView() {
        }

    }
}
