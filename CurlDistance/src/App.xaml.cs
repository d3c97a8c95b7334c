/*
 * Starts the app and keeps the shared settings and per-sheet measurement state in GlobalVariables
 * in step with the device's preferences store. The constructor resets the per-sheet arrays.
 * GetPref then overwrites them and the simple settings with any stored values, after which the
 * constructor builds the shell and, on first use, opens the welcome page. OnSleep calls SavePref
 * to write the same state back, and OnResume calls GetPref to reload it, so every key SavePref
 * writes must be built the same way in GetPref. GetPref also applies the stored theme to the
 * running app.
 */
using CurlDistance.Services;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace CurlDistance
{
    public partial class App : Application
    {
        public App()
        {
            // Turn on experimental AppTheme to enable light and dark theme
            Device.SetFlags(new[] { "AppTheme_Experimental" });
            InitializeComponent();

            // First get preferences
            try
            {
                if (Preferences.ContainsKey("Radius"))
                {
                    GlobalVariables.gsStoneRadius = Preferences.Get("Radius", 142);
                }
                if (Preferences.ContainsKey("Correction"))
                {
                    GlobalVariables.gsMeasureCorrection = Preferences.Get("Correction", 0);
                }
                // Resets all MAXSHEET sheets, not just gsNumberOfSheets: player IDs become 0 and
                // every end value and total becomes -1. GetPref then replaces only the entries
                // whose keys exist.
                for (int i = 0; i < GlobalVariables.MAXSHEET; i++)
                {
                    for (int j = 0; j < 2; j++)
                    {
                        for (int k = 0; k < 2; k++)
                        {
                            GlobalVariables.aSelectedPlayerID[i, j, k] = 0;
                            GlobalVariables.aLSDValue[i, j, k, 0] = -1;
                            GlobalVariables.aLSDValue[i, j, k, 1] = -1;
                            GlobalVariables.aLSDValue[i, j, k, 2] = -1;
                        }
                        GlobalVariables.aLSDTotalValue[i, j] = -1;
                    }
                }
            }
            catch (Exception)
            {
            }

            // Runs after the reset so that stored values win. It also runs before the first-use
            // check because it is what loads gbFirstUse.
            GetPref();

            // Register the MockDataStore
            DependencyService.Register<MockDataStore>();

            // The shell has to exist before Shell.Current can navigate below.
            MainPage = new AppShell();

            if (GlobalVariables.gbFirstUse)
            {
                // The navigation task is discarded, so the constructor does not wait for the
                // welcome page to appear.
                try
                {
                    // Call welcome page
                    _ = Shell.Current.GoToAsync($"WelcomePage");
                }
                catch (Exception)
                {
                    // If starting the navigation throws, the alert is shown on the shell just
                    // assigned as MainPage.
                    _ = MainPage.DisplayAlert("Error", "There is an issue starting the app, please contact support@helpdesk.example", "Close");
                }
            }

        }

        protected override void OnSleep()
        {
            // Save the user stones before sleeping (in case they are actually killed)
            SavePref();
        }

        /// <summary>
        /// Reloads what OnSleep saved, overwriting the in-memory globals with the stored copies.
        /// </summary>
        protected override void OnResume()
        {
            GetPref();
        }

        /// <summary>
        /// Writes the settings and all MAXSHEET sheets, whatever gsNumberOfSheets is. UnitCM and
        /// AutoOK, which GetPref reads, are not written here. Because the method is async void,
        /// OnSleep cannot await it and returns before the final save completes.
        /// </summary>
        public async void SavePref()
        {
            Preferences.Set("FirstUse", GlobalVariables.gbFirstUse);
            Preferences.Set("Radius", GlobalVariables.gsStoneRadius);
            Preferences.Set("RememberCurrent", GlobalVariables.gbRememberCurrent);
            Preferences.Set("Correction", GlobalVariables.gsMeasureCorrection);
            Preferences.Set("FirstLetter", GlobalVariables.gsFirstLetter);
            Preferences.Set("NumberOfSheets", GlobalVariables.gsNumberOfSheets);
            Preferences.Set("CurrentSheet", GlobalVariables.gsCurrentSheet);
            Preferences.Set("LSFESign", GlobalVariables.gsLSFESign);
            // An unspecified theme is stored by name, so GetPref leaves it to the system; only a
            // missing key falls back to Dark.
            if (GlobalVariables.gsCurrentTheme == Xamarin.Forms.OSAppTheme.Unspecified.ToString()) 
            {
                Preferences.Set("UserAppTheme", Xamarin.Forms.OSAppTheme.Unspecified.ToString());
            }
            else
            {
                Preferences.Set("UserAppTheme", GlobalVariables.gsCurrentTheme);
            }
            string sKey = "";
            string sKeyTeam = "";
            string sKeySheet = "";
            for (int i = 0; i < GlobalVariables.MAXSHEET; i++)
            {
                // Sheet-level key with no team part, e.g. ".S2".
                sKeySheet = string.Format(".S{0}", i);
                for (int j = 0; j < 2; j++)
                {
                    sKeyTeam = string.Format(".S{0}.T{1}", i, j);
                    for (int k = 0; k < 2; k++)       // k = 0..1, save using numbers 0..1
                    {
                        // For sheet 2, team 1, slot 0 this gives ".S2.T1.0", so the player ID goes
                        // under "aLSDPlayer.S2.T1.0" and the three end values under
                        // "aLSDValue.S2.T1.0.0" through "aLSDValue.S2.T1.0.2".
                        sKey = sKeyTeam + string.Format(".{0}", k);
                        Preferences.Set("aLSDPlayer" + sKey, GlobalVariables.aSelectedPlayerID[i, j, k]);
                        Preferences.Set("aLSDValue" + sKey + ".0", GlobalVariables.aLSDValue[i, j, k, 0]);
                        Preferences.Set("aLSDValue" + sKey + ".1", GlobalVariables.aLSDValue[i, j, k, 1]);
                        Preferences.Set("aLSDValue" + sKey + ".2", GlobalVariables.aLSDValue[i, j, k, 2]);
                    }
                    // sKey still holds the last k from the loop above, so the total for sheet 2,
                    // team 1 is stored under "aLSDTotal.S2.T1.1". GetPref builds the key the same
                    // way, and changing only one side would leave saved totals unread.
                    Preferences.Set("aLSDTotal" + sKey, GlobalVariables.aLSDTotalValue[i, j]);
                    // The colour is stored as a hex string under the same last-slot key and is
                    // parsed back with Color.FromHex in GetPref.
                    Preferences.Set("aSheetColors" + sKey, GlobalVariables.aSheetColors[i, j].ToHex());
                }
                Preferences.Set("aSheetLetter" + sKeySheet, GlobalVariables.aSheetLetter[i]);
            }
            // Runs last, after every Preferences write above has been issued.
            await Current.SavePropertiesAsync();

        }

        public void GetPref()
        {
            // Carries the UnitCM preference into gbUnitCM, so the unit flag is true when the key
            // is absent.
            bool bDefault = true;
            try
            {
                // Most settings are overwritten only when their key exists, so an absent key keeps
                // the value already in the global. FirstLetter and NumberOfSheets instead fall
                // back to 1 and 6.
                if (Preferences.ContainsKey("FirstUse"))
                {
                    GlobalVariables.gbFirstUse = Preferences.Get("FirstUse", false);
                }
                if (Preferences.ContainsKey("RememberCurrent"))
                {
                    GlobalVariables.gbRememberCurrent = Preferences.Get("RememberCurrent", true);
                }
                if (Preferences.ContainsKey("UnitCM"))
                {
                    bDefault = Preferences.Get("UnitCM", true);
                }
                GlobalVariables.gbUnitCM = bDefault;
                if (Preferences.ContainsKey("AutoOK"))
                {
                    bDefault = Preferences.Get("AutoOK", true);
                }
                if (Preferences.ContainsKey("Radius"))
                {
                    GlobalVariables.gsStoneRadius = Preferences.Get("Radius", 142);
                }
                if (Preferences.ContainsKey("Correction"))
                {
                    GlobalVariables.gsMeasureCorrection = Preferences.Get("Correction", 0);
                }
                if (Preferences.ContainsKey("FirstLetter"))
                {
                    GlobalVariables.gsFirstLetter = Preferences.Get("FirstLetter", 1);
                }
                else
                {
                    GlobalVariables.gsFirstLetter = 1;
                }
                if (Preferences.ContainsKey("NumberOfSheets"))
                {
                    GlobalVariables.gsNumberOfSheets = Preferences.Get("NumberOfSheets", 6);
                }
                else
                {
                    GlobalVariables.gsNumberOfSheets = 6;
                }
                if (Preferences.ContainsKey("CurrentSheet"))
                {
                    GlobalVariables.gsCurrentSheet = Preferences.Get("CurrentSheet", 0);
                }
                if (Preferences.ContainsKey("LSFESign"))
                {
                    GlobalVariables.gsLSFESign = Preferences.Get("LSFESign", "1F600");
                }
                // A stored sheet count above MAXSHEET is cut down to MAXSHEET, matching the sheet
                // dimension of the arrays loaded below.
                if (GlobalVariables.gsNumberOfSheets > GlobalVariables.MAXSHEET)
                {
                    GlobalVariables.gsNumberOfSheets = GlobalVariables.MAXSHEET;
                }

                string sKey = "";
                string sKeyTeam = "";
                string sKeySheet = "";
                // Mirrors the key construction in SavePref exactly, including the per-sheet and
                // per-team prefixes.
                for (int i = 0; i < GlobalVariables.MAXSHEET; i++)
                {
                    sKeySheet = string.Format(".S{0}", i);
                    for (int j = 0; j < 2; j++)
                    {
                        sKeyTeam = string.Format(".S{0}.T{1}", i, j);
                        for (int k = 0; k < 2; k++)       // k = 0..1, save using numbers 0..1
                        {
                            sKey = sKeyTeam + string.Format(".{0}", k);
                            if (Preferences.ContainsKey("aLSDPlayer" + sKey))
                            {
                                GlobalVariables.aSelectedPlayerID[i, j, k] = Preferences.Get("aLSDPlayer" + sKey, -1);
                            }
                            if (Preferences.ContainsKey("aLSDValue" + sKey + ".0"))
                            {
                                GlobalVariables.aLSDValue[i, j, k, 0] = Preferences.Get("aLSDValue" + sKey + ".0", -1);
                            }
                            if (Preferences.ContainsKey("aLSDValue" + sKey + ".1"))
                            {
                                GlobalVariables.aLSDValue[i, j, k, 1] = Preferences.Get("aLSDValue" + sKey + ".1", -1);
                            }
                            if (Preferences.ContainsKey("aLSDValue" + sKey + ".2"))
                            {
                                GlobalVariables.aLSDValue[i, j, k, 2] = Preferences.Get("aLSDValue" + sKey + ".2", -1);
                            }
                        }
                        // Uses the key left from the last pass of the slot loop, matching how
                        // SavePref stores totals (e.g. "aLSDTotal.S0.T0.1").
                        if (Preferences.ContainsKey("aLSDTotal" + sKey))
                        {
                            GlobalVariables.aLSDTotalValue[i, j] = Preferences.Get("aLSDTotal" + sKey, -1);
                        }
                        // With a stored hex the colour is restored from it; with no key, team 0
                        // gets red and team 1 gets yellow.
                        if (Preferences.ContainsKey("aSheetColors" + sKey))
                        {
                            GlobalVariables.aSheetColors[i, j] = Color.FromHex(Preferences.Get("aSheetColors" + sKey, (j == 0)? Color.Red.ToHex(): Color.Yellow.ToHex()));
                        }
                        else
                        {
                            GlobalVariables.aSheetColors[i, j] = (j == 0) ? Color.Red : Color.Yellow;
                        }
                    }
                    if (Preferences.ContainsKey("aSheetLetter" + sKeySheet))
                    {
                        GlobalVariables.aSheetLetter[i] = Preferences.Get("aSheetLetter" + sKeySheet, $"{(char)(i + 65)}");
                    }
                    else
                    {
                        // i + 65 is the ASCII code of the letter, so sheet 0 defaults to "A" and
                        // sheet 2 to "C".
                        GlobalVariables.aSheetLetter[i] = $"{(char)(i + 65)}";
                    }
                }
            }
            catch (Exception)
            {
            }
            // Kept in a separate try so that an exception while loading sheet data does not stop
            // the theme from being read and applied.
            try
            {
                // A missing key falls back to Dark, while a stored "Unspecified" is kept as that
                // name.
                if (Preferences.ContainsKey("UserAppTheme"))
                {
                    GlobalVariables.gsCurrentTheme = Preferences.Get("UserAppTheme",  Xamarin.Forms.OSAppTheme.Dark.ToString());
                }
                else
                {
                    GlobalVariables.gsCurrentTheme = Xamarin.Forms.OSAppTheme.Dark.ToString();
                }
                // The stored names "Light" and "Dark" select those themes. Any other string,
                // including "Unspecified", sets Unspecified, which leaves the choice to the
                // system.
                if (GlobalVariables.gsCurrentTheme == Xamarin.Forms.OSAppTheme.Light.ToString())
                {
                    Current.UserAppTheme = Xamarin.Forms.OSAppTheme.Light;
                }
                else if (GlobalVariables.gsCurrentTheme == Xamarin.Forms.OSAppTheme.Dark.ToString())
                {
                    Current.UserAppTheme = Xamarin.Forms.OSAppTheme.Dark;
                }
                else
                {
                    Current.UserAppTheme = Xamarin.Forms.OSAppTheme.Unspecified;
                }
            }
            catch (Exception)
            {
            }
        }


    }
}
