/*
 * Decides at construction whether to show the welcome screen: later launches navigate to the
 * Sheets route, while the first launch clears and saves the first-use flag and shows a title with
 * the app version.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CurlDistance.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WelcomePage : ContentPage
    {
        public WelcomePage()
        {
            if (!GlobalVariables.gbFirstUse)
            {
                // App isn't used for first time => Open sheet page
                Shell.Current.GoToAsync("///Sheets");
            }
            else
            {
                // App used for first time => Change preferences for first use to false
                GlobalVariables.gbFirstUse = false;
                // Saving false means the next launch takes the skip branch.
                Preferences.Set("FirstUse", GlobalVariables.gbFirstUse);
            }

            InitializeComponent();

            BindingContext = new ViewModels.WelcomeViewModel();

            lblMain.Text = "Curl Distance " + AppInfo.VersionString;
        }

        private async void SwipeGestureRecognizer_Swiped(object sender, SwipedEventArgs e)
        {
            // A relative route pushes AboutPage on top of the welcome page, so back returns here.
            await Shell.Current.GoToAsync("AboutPage");
        }

        private async void ClickGestureRecognizer_Clicked(object sender, EventArgs e)
        {
            // The "///" prefix makes Sheets an absolute route.
            await Shell.Current.GoToAsync("///Sheets");
        }
    }
}
