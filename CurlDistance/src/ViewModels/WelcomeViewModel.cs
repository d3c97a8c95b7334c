/*
 * Backs the welcome page, whose single command leaves for the Sheets route.
 */
using CurlDistance.Models;
using System;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace CurlDistance.ViewModels
{
    public class WelcomeViewModel : BaseViewModel
    {
        public Command WelcomeCommand { get; }

        public WelcomeViewModel()
        {
            Title = "Welcome to Curl Distance";
            WelcomeCommand = new Command(OnWelcomeClicked);
        }

        /// <summary>
        /// The "///" prefix makes this an absolute Shell route, so the navigation stack is replaced
        /// instead of having a page pushed onto it.
        /// </summary>
        private async void OnWelcomeClicked(object obj)
        {
            // This reverts to the Main Page after boot settings
            await Shell.Current.GoToAsync("///Sheets");
        }
    }
}
