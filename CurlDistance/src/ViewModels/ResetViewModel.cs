/*
 * Sets the preferences page title and a command that opens the operating system's settings screen
 * for this app through AppInfo.ShowSettingsUI.
 */
using System.Windows.Input;
using CurlDistance.Models;
using CurlDistance.ViewModels;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace CurlDistance.ViewModels
{
	public class ResetViewModel : BaseViewModel
	{
		public ResetViewModel()
		{
			Title = "Preferences and Reset";
			ShowApplicationSettingsCommand = new Command(() => AppInfo.ShowSettingsUI());
		}
		public ICommand ShowApplicationSettingsCommand { get; set; }
	}
}
