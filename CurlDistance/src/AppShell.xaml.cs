/*
 * Builds the app's shell: one tab per sheet in tabSheets, flyout menu items that open registered
 * page routes, and handlers that keep the tabs, the current sheet and the theme in step with
 * shared GlobalVariables. The constructor creates the sheet tabs, restores the saved current
 * sheet, registers routes and subscribes to MessagingCenter messages from the settings, reset and
 * overview pages. Those messages lead to ApplySettings, ApplyPreferences and ReturnFromOverview,
 * which add or retitle tabs from aSheetLetter and reselect the tab at gsCurrentSheet. OnNavigated
 * writes the selected tab's index back to gsCurrentSheet. Tabs are only added here, never removed,
 * so a lower sheet count only brings a restart notice.
 */
using CurlDistance.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace CurlDistance
{
   public partial class AppShell : Shell
   {
       public AppShell()
       {
            // InitializeComponent runs first so that elements declared in the XAML, such as
            // tabSheets, exist before tabs are added and selected.
            InitializeComponent();
            FlyoutHeaderTemplate = CreateHeaderTemplate();
            // Tabs must exist before the saved sheet is restored, because the selection below
            // indexes into tabSheets.Items.
            AddSheetPages();

            if (Preferences.ContainsKey("CurrentSheet"))
            {
                // gsCurrentSheet is used as a zero-based tab index, the same form OnNavigated
                // stores from IndexOf. The fallback of 1 is not reached, since the key was just
                // checked.
                GlobalVariables.gsCurrentSheet = Preferences.Get("CurrentSheet", 1);
            }
            // The range check stops a stale index from throwing, for example 7 when only 6 tabs
            // were built. The shell then keeps its default tab.
            if (tabSheets != null && GlobalVariables.gsCurrentSheet >= 0 && GlobalVariables.gsCurrentSheet < tabSheets.Items.Count)
            {
                tabSheets.CurrentItem = tabSheets.Items[GlobalVariables.gsCurrentSheet];
            }
            // These registrations let GoToAsync resolve these names, as the flyout handlers below
            // do.
            Routing.RegisterRoute("SheetPage", typeof(SheetPage));
            Routing.RegisterRoute("CustomizeSheetPage", typeof(CustomizeSheetPage));
            Routing.RegisterRoute("OverviewPage", typeof(OverviewPage));
            Routing.RegisterRoute("SettingsPage", typeof(SettingsPage));
            Routing.RegisterRoute("ResetPage", typeof(ResetPage));
            Routing.RegisterRoute("HelpPage", typeof(HelpPage));
            Routing.RegisterRoute("AboutPage", typeof(AboutPage));

            Application.Current.RequestedThemeChanged += Current_RequestedThemeChanged;

            // The WelcomePage route is registered only while gbFirstUse is set.
            if (GlobalVariables.gbFirstUse)
            {
                Routing.RegisterRoute("WelcomePage", typeof(WelcomePage));
            }

            // The int payload of each message is ignored; the sender type and message name alone
            // pick the handler. Passing this as subscriber ties each subscription to this shell
            // instance.
            MessagingCenter.Subscribe<SettingsPage, int>(this, "updateSettings", (obj, item) =>
            {
               ApplySettings();
            });

            MessagingCenter.Subscribe<ResetPage, int>(this, "updatePreferences", (obj, item) =>
            {
               ApplyPreferences();
            });

            MessagingCenter.Subscribe<OverviewPage, int>(this, "ReturnFromOverview", (obj, item) =>
            {
                ReturnFromOverview();
            });
        }

        /// <summary>
        /// Builds sheets 1 to gsNumberOfSheets in order. Sheet 2 gets title aSheetLetter[1] and a
        /// SheetPage constructed with 2. Its route is Route_SheetPageB, because 2 + 64 is the
        /// character code of B.
        /// </summary>
        private void AddSheetPages()
        {
            //Add a shell section for each of the sheets
            ShellContent itemSheet;

            //Add Sheet Pages
            for (int iLoop = 1, iMax = GlobalVariables.gsNumberOfSheets; iLoop <= iMax; iLoop++)
            {
                itemSheet = new ShellContent();
                itemSheet.Title = GlobalVariables.aSheetLetter[iLoop - 1];
                itemSheet.Content = new SheetPage(iLoop);
                itemSheet.Route = string.Format("Route_SheetPage{0}", (char)(iLoop + 64));
                // Only iOS tabs get an image icon, and only when the title is one character. A
                // title of C, for example, loads SheetC.png.
                if (itemSheet.Title.Length == 1 && Device.RuntimePlatform == "iOS")
                {
                    itemSheet.Icon = string.Format("Sheet{0}.png", itemSheet.Title);
                }
                tabSheets.Items.Add(itemSheet);
            }
        }

        /// <summary>
        /// Any location containing SheetPage counts as a sheet tab here. The selected tab's
        /// zero-based position becomes the current sheet, which the constructor and
        /// ReturnFromOverview later use to reselect it.
        /// </summary>
        protected override void OnNavigated(ShellNavigatedEventArgs args)
        {
            //If we're on the single sheet page and we have a tabSheets tab
            if (args != null && args.Current != null && args.Current.Location.OriginalString.Contains("SheetPage") && tabSheets != null && tabSheets.CurrentItem != null)
            {
                //Update the current sheet based on the current tab
                GlobalVariables.gsCurrentSheet = tabSheets.Items.IndexOf(tabSheets.CurrentItem);
            }
            base.OnNavigated(args);
        }

        /// <summary>
        /// Runs when SettingsPage sends updateSettings. It compares the configured sheet count with
        /// the tabs that exist. Any error is swallowed, so a failure leaves the tabs as they were.
        /// </summary>
        private async void ApplySettings()
        {
            try
            {
                bool bReloadSheets = false;
                // A lower count keeps the extra tabs and only sets the flag that shows the restart
                // notice.
                if (GlobalVariables.gsNumberOfSheets < tabSheets.Items.Count)
                {
                    //If the number of sheets has decreased, warn the user that the app has to be manually restarted
                    //Cannot reliably remove tabs across two platforms
                    bReloadSheets = true;
                }
                else if (GlobalVariables.gsNumberOfSheets > tabSheets.Items.Count)
                {
                    //Increasing the number of sheets should work without restarting the app
                    //Add an additional sheets
                    //Add a shell section for each of the sheets
                    ShellContent itemSheet;

                    //Add Sheet Pages
                    for (int iLoop = tabSheets.Items.Count + 1, iMax = GlobalVariables.gsNumberOfSheets; iLoop <= iMax; iLoop++)
                    {
                        // New sheets continue from the current tab count. With 4 tabs and a count
                        // of 6, sheets 5 and 6 are added with routes Route_SheetPageE and
                        // Route_SheetPageF.
                        itemSheet = new ShellContent();
                        itemSheet.Title = GlobalVariables.aSheetLetter[iLoop - 1];
                        itemSheet.Content = new SheetPage(iLoop);
                        itemSheet.Route = string.Format("Route_SheetPage{0}", (char)(iLoop + 64));
                        if (itemSheet.Title.Length == 1 && Device.RuntimePlatform == "iOS")
                        {
                            itemSheet.Icon = string.Format("Sheet{0}.png", itemSheet.Title);
                        }
                        tabSheets.Items.Add(itemSheet);
                    }
                    bReloadSheets = true;
                }

                if (bReloadSheets)
                {
                    // The notice follows both a decrease and an increase, but not an unchanged
                    // count.
                    await DisplayAlert("Curl Distance", "Full functionality for some of the adjustments will only be available afer a manual restart.", "OK");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs when ResetPage sends updatePreferences. It uses the same add-only approach as
        /// ApplySettings, with a different test for when to warn.
        /// </summary>
        private async void ApplyPreferences()
        {
            try
            {
                bool bReloadSheets = false;
                // The warning is forced only when the count is 6 and differs from the tab count.
                // With 8 tabs, this shows the notice and leaves all 8 tabs in place. With 4 tabs,
                // the block below also runs.
                if (GlobalVariables.gsNumberOfSheets == 6 && (tabSheets.Items.Count != GlobalVariables.gsNumberOfSheets))
                {
                    //If the number of sheets has decreased, warn the user that the app has to be manually restarted
                    //Cannot reliably remove tabs across two platforms
                    bReloadSheets = true;
                }

                // Missing sheets are appended here. A count other than 6 that is below the tab
                // count therefore passes both tests and gets no notice.
                if (GlobalVariables.gsNumberOfSheets > tabSheets.Items.Count)
                {
                    //Increasing the number of sheets should work without restarting the app
                    //Add an additional sheets
                    //Add a shell section for each of the sheets
                    ShellContent itemSheet;

                    //Add Sheet Pages
                    for (int iLoop = tabSheets.Items.Count + 1, iMax = GlobalVariables.gsNumberOfSheets; iLoop <= iMax; iLoop++)
                    {
                        itemSheet = new ShellContent();
                        itemSheet.Title = GlobalVariables.aSheetLetter[iLoop - 1];
                        itemSheet.Content = new SheetPage(iLoop);
                        itemSheet.Route = string.Format("Route_SheetPage{0}", (char)(iLoop + 64));
                        if (itemSheet.Title.Length == 1 && Device.RuntimePlatform == "iOS")
                        {
                            itemSheet.Icon = string.Format("Sheet{0}.png", itemSheet.Title);
                        }
                        tabSheets.Items.Add(itemSheet);
                    }
                    bReloadSheets = true;
                }

                if (bReloadSheets)
                {
                    await DisplayAlert("Curl Distance", "Full functionality for some of the adjustments will only be available afer a manual restart.", "OK");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Runs when OverviewPage sends ReturnFromOverview. It refreshes every tab title from
        /// aSheetLetter by position and then reselects the current sheet.
        /// </summary>
        private void ReturnFromOverview()
        {
            try
            {
                if (tabSheets != null && tabSheets.CurrentItem != null)
                {
                    for (int iLoop = 0, iMax = tabSheets.Items.Count; iLoop < iMax; iLoop++)
                    {
                        // Titles are reassigned in place, so tab i takes aSheetLetter[i]. A tab
                        // whose new title is longer than one character keeps its previous iOS
                        // icon.
                        tabSheets.Items[iLoop].Title = GlobalVariables.aSheetLetter[iLoop];
                        if (tabSheets.Items[iLoop].Title.Length == 1 && Device.RuntimePlatform == "iOS")
                        {
                            tabSheets.Items[iLoop].Icon = string.Format("Sheet{0}.png", tabSheets.Items[iLoop].Title);
                        }
                    }
                    // The same bounds check as in the constructor keeps an out-of-range
                    // gsCurrentSheet from throwing.
                    if (GlobalVariables.gsCurrentSheet >= 0 && GlobalVariables.gsCurrentSheet < tabSheets.Items.Count)
                    {
                        tabSheets.CurrentItem = tabSheets.Items[GlobalVariables.gsCurrentSheet];
                    }
                }
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// The stored and applied theme come from gsCurrentTheme, not from e.RequestedTheme, so a
        /// system switch leaves the device theme in place; that global must already hold the
        /// chosen theme.
        /// </summary>
        private async void Current_RequestedThemeChanged(object sender, AppThemeChangedEventArgs e)
        {
            try
            {
                // The global holds a theme name, so it is compared against the enum names Dark and
                // Light. Any other value is stored as Unspecified.
                if (GlobalVariables.gsCurrentTheme == OSAppTheme.Dark.ToString() || GlobalVariables.gsCurrentTheme == OSAppTheme.Light.ToString())
                {
                    //Being explicit about the choice, keep the preference
                    Preferences.Set("UserAppTheme", GlobalVariables.gsCurrentTheme);
                }
                else
                {
                    //Must have selected default, store it by name
                    Preferences.Set("UserAppTheme", OSAppTheme.Unspecified.ToString());
                }

                // The preference is saved before the theme is applied, so the stored value is in
                // place even if applying it fails.
                await Application.Current.SavePropertiesAsync();

                // Setting UserAppTheme back from the global keeps the user's explicit choice in
                // force after the system change that raised this event.
                if (GlobalVariables.gsCurrentTheme == OSAppTheme.Dark.ToString())
                {
                    //User explicitly chose Dark Mode
                    Application.Current.UserAppTheme = OSAppTheme.Dark;
                }
                else if (GlobalVariables.gsCurrentTheme == OSAppTheme.Light.ToString())
                {
                    //User explicitly chose Light Mode
                    Application.Current.UserAppTheme = OSAppTheme.Light;
                }
                else
                {
                    //User chose to use the default
                    Application.Current.UserAppTheme = OSAppTheme.Unspecified;
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Each menu handler navigates with a relative route registered in the constructor, which
        /// pushes the page onto the current tab's stack.
        /// </summary>
        private async void OnOverviewMenuItemClicked(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync($"OverviewPage");
            // The flyout is closed only after the navigation task completes.
            Shell.Current.FlyoutIsPresented = false;
        }

        private async void OnSettingsMenuItemClicked(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync($"SettingsPage");
            Shell.Current.FlyoutIsPresented = false;
        }

        private async void OnResetMenuItemClicked(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync($"ResetPage");
            Shell.Current.FlyoutIsPresented = false;
        }

        private async void OnHelpMenuItemClicked(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync($"HelpPage");
            Shell.Current.FlyoutIsPresented = false;
        }

        private async void OnAboutMenuItemClicked(object sender, EventArgs e)
        {
            await Shell.Current.GoToAsync($"AboutPage");
            Shell.Current.FlyoutIsPresented = false;
        }
    }
}
