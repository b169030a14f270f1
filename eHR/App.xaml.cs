/*
 * Starts the app by loading its XAML resources and showing MainPage as the root page; the
 * lifecycle handlers do nothing.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace eHR
{
    public partial class App : Application
    {
        public App()
        {
            
            InitializeComponent();
            MainPage = new MainPage();

            
        }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
