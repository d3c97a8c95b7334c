/*
 * Sets the title for the settings page.
 */
using CurlDistance.Models;

namespace CurlDistance.ViewModels
{
    public class SettingsViewModel : BaseViewModel
    {
        public SettingsViewModel()
        {
            Title = "Settings";
        }
    }
}
