/*
 * Shows an about page whose main label gives the app name and version.
 */
using CurlDistance.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CurlDistance.Views
{
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates lblMain from the XAML.
            lblMain.Text = "Curl Distance " + AppInfo.VersionString;          
        }
    }
} 
