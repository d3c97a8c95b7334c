/*
 * Sets the About page title and a command that opens the competition's web page in the browser
 * through Xamarin.Essentials.
 */
using System;
using System.Windows.Input;
using CurlDistance.Models;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace CurlDistance.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        public ICommand OpenWebCommand { get; }
        public ICommand ShowApplicationSettingsCommand { get; set; }

        public AboutViewModel()
        {
            Title = "About Curl Distance";
            OpenWebCommand = new Command(async () => await Browser.OpenAsync("https://www.sportsfederation.example/competitions/curldistance/"));
        }
	}
}
