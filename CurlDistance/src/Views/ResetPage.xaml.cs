/*
 * Settings page for the app theme and for a sign chosen from a fixed list. It can also wipe or
 * restore the per-sheet values held in GlobalVariables, write or read a plain-text config file,
 * and put settings or sheet letters and colours back to fixed defaults. The constructor fills
 * Sheets from the data store and sets each control from the globals. Each button handler asks for
 * confirmation or permission, then writes straight into the shared GlobalVariables fields and
 * Preferences, and calls Refresh on Sheets after changing items in place. Several actions replace
 * the main page with a new AppShell outside iOS. On leaving the page the sign is saved and an
 * "updatePreferences" message is sent through MessagingCenter.
 */
using CurlDistance.Models;
using CurlDistance.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CurlDistance.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResetPage : ContentPage
    {
        /// <summary>
        /// Hex code points kept as strings, in the same order as the picker items built from them,
        /// so a picker index maps straight back to the code stored in GlobalVariables.gsLSFESign.
        /// </summary>
        List<string> LSFESigns;
 
        /// <summary>
        /// Resolved from DependencyService on every read rather than held in a field.
        /// </summary>
        public IDataStore<Sheet> DataStore => DependencyService.Get<IDataStore<Sheet>>();
        /// <summary>
        /// Items of this collection are edited in place by the handlers below, which then call its
        /// Refresh.
        /// </summary>
        public ObservableCollectionPropertyNotify<Sheet> Sheets { get; private set; }

        public ResetPage()
        {
            // Must run first, because it creates the named controls (btnLoad, m_Theme, m_LSFESign
            // and the rest) that every later line of the constructor uses.
            InitializeComponent();

            Sheets = new ObservableCollectionPropertyNotify<Sheet>();

            // This is async void, so it returns at its first await: the constructor carries on
            // before Sheets is filled, and any load error is handled inside the method.
            ExecuteLoadItemsCommand();

            //first use? only show loada due to precomputed (or reset btnLoad)
            btnLoad.IsVisible = GlobalVariables.gbFirstUse;

            //System theme by default?
            if (GlobalVariables.gsCurrentTheme == OSAppTheme.Unspecified.ToString())
            {//yes, default option
                // With the system default on, the theme switch only mirrors the OS theme and is
                // locked; for example, an OS in dark mode leaves the switch on and disabled.
                m_ThemeDefault.IsToggled = true;
                m_Theme.IsToggled = (Application.Current.RequestedTheme == OSAppTheme.Dark ? true : false);
                m_Theme.IsEnabled = false;
                GlobalVariables.gsCurrentTheme = OSAppTheme.Unspecified.ToString();
            }
            else
            { //No, user choice
                // A stored "Dark" turns the switch on; any other stored name turns it off. Either
                // way the switch is unlocked for the user's own choice.
                m_ThemeDefault.IsToggled = false;
                m_Theme.IsToggled = (GlobalVariables.gsCurrentTheme == OSAppTheme.Dark.ToString()) ? true : false;
                m_Theme.IsEnabled = true;
            }

            LSFESigns = new List<string>();
            //emoji or unicode code. The table is: https://unicode-table.com/en/
            {
                LSFESigns.Add("1F600");  //smileface
                LSFESigns.Add("1F94C");  //curling player
                LSFESigns.Add("1F44D");  //thumbup
                LSFESigns.Add("2B50");   //star
                LSFESigns.Add("1F528");  //hammer
                LSFESigns.Add("1F4CD");  //pin
                LSFESigns.Add("1F4A5");  //explosion
                LSFESigns.Add("1F3C6");  //trophy
                LSFESigns.Add("1F48E");  //diamand
                LSFESigns.Add("263A");   //smileface(open)
                LSFESigns.Add("2611");   //tackSign
                LSFESigns.Add("2733");   //asteriks
            }
            // One display string per code, built in the same order, so picker index i shows the
            // sign for LSFESigns[i].
            List<string> arrayStrings = new List<string>();
            // Each code is parsed as hexadecimal and turned into a string. Codes above FFFF become
            // a surrogate pair of two chars, and a value outside the Unicode range would throw
            // here.
            arrayStrings.Add(char.ConvertFromUtf32((Int32.Parse(LSFESigns[0], System.Globalization.NumberStyles.HexNumber))));
            arrayStrings.Add(char.ConvertFromUtf32((Int32.Parse(LSFESigns[1], System.Globalization.NumberStyles.HexNumber))));
            arrayStrings.Add(char.ConvertFromUtf32((Int32.Parse(LSFESigns[2], System.Globalization.NumberStyles.HexNumber))));
            arrayStrings.Add(char.ConvertFromUtf32((Int32.Parse(LSFESigns[3], System.Globalization.NumberStyles.HexNumber))));
            arrayStrings.Add(char.ConvertFromUtf32((Int32.Parse(LSFESigns[4], System.Globalization.NumberStyles.HexNumber))));
            arrayStrings.Add(char.ConvertFromUtf32((Int32.Parse(LSFESigns[5], System.Globalization.NumberStyles.HexNumber))));
            arrayStrings.Add(char.ConvertFromUtf32((Int32.Parse(LSFESigns[6], System.Globalization.NumberStyles.HexNumber))));
            arrayStrings.Add(char.ConvertFromUtf32((Int32.Parse(LSFESigns[7], System.Globalization.NumberStyles.HexNumber))));
            arrayStrings.Add(char.ConvertFromUtf32((Int32.Parse(LSFESigns[8], System.Globalization.NumberStyles.HexNumber))));
            arrayStrings.Add(char.ConvertFromUtf32((Int32.Parse(LSFESigns[9], System.Globalization.NumberStyles.HexNumber))));
            arrayStrings.Add(char.ConvertFromUtf32((Int32.Parse(LSFESigns[10], System.Globalization.NumberStyles.HexNumber))));
            arrayStrings.Add(char.ConvertFromUtf32((Int32.Parse(LSFESigns[11], System.Globalization.NumberStyles.HexNumber))));
            m_LSFESign.ItemsSource = arrayStrings;
            // If the stored code is not in the list, IndexOf gives -1 and the picker shows no
            // selection; m_LSFESign_SelectedIndexChanged ignores that index.
            m_LSFESign.SelectedIndex = LSFESigns.IndexOf(GlobalVariables.gsLSFESign);

            // RuntimePlatform is compared with the literal platform name; other platforms keep the
            // labels as the XAML defines them.
            if (Device.RuntimePlatform == "iOS") 
            {
                //trim spaces
                m_lblThemeDefault.Text = this.m_lblThemeDefault.Text.TrimStart();
                m_lblThemeDefault.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                m_lblTheme.Text = this.m_lblTheme.Text.TrimStart();
                m_lblTheme.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                m_lblLSFESign.Text = this.m_lblLSFESign.Text.TrimStart();
                m_lblLSFESign.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            }
        }

        /// <summary>
        /// Turning the system default on stores the Unspecified name and hands the theme back to
        /// the OS. Turning it off captures the theme in effect right now as the user's own choice.
        /// </summary>
        private async void ThemeDefault_OnChanged(object sender, ToggledEventArgs e)
        {
            if (e.Value) //yesss. default system supported colous
            {   //clear configs
                GlobalVariables.gsCurrentTheme = OSAppTheme.Unspecified.ToString();
                // Stored by name, so that the next start leaves the theme to the system.
                Preferences.Set("UserAppTheme", GlobalVariables.gsCurrentTheme);
                // Flushes Application.Properties; the theme name itself is kept in Preferences
                // under "UserAppTheme".
                await Application.Current.SavePropertiesAsync();
                try
                {
                    // Any exception from setting UserAppTheme is ignored, so the switch lines
                    // below still run.
                    Xamarin.Forms.Application.Current.UserAppTheme = OSAppTheme.Unspecified;
                }
                catch (Exception dummyX) {; }
                // Mirrors the OS theme, which RequestedTheme reports once UserAppTheme is unset.
                m_Theme.IsEnabled = false;
                m_Theme.IsToggled = (Xamarin.Forms.Application.Current.RequestedTheme == OSAppTheme.Dark ? true : false);
            }
            else
            {   //set based on current selection
                // RequestedTheme is whatever is showing at this moment, for example "Dark" on a
                // dark OS, so turning the default off leaves the look unchanged and only unlocks
                // the switch.
                GlobalVariables.gsCurrentTheme = Application.Current.RequestedTheme.ToString();
                Preferences.Set("UserAppTheme", GlobalVariables.gsCurrentTheme);
                await Application.Current.SavePropertiesAsync();
                m_Theme.IsEnabled = true;
            }
        }

        private async void Theme_OnChanged(object sender, ToggledEventArgs e)
        {
            // In system mode the switch only mirrors the OS theme, so its changes store nothing.
            if (m_ThemeDefault.IsToggled)
                return;
            OSAppTheme whichTheme = Xamarin.Forms.Application.Current.UserAppTheme;
            if (e.Value)  //BLACK
                whichTheme = OSAppTheme.Dark;
            else          //WHITE
                whichTheme = OSAppTheme.Light;

            // The comparison is made before the global is overwritten. For example, a stored
            // "Light" with the switch turned on gives "Dark", which differs, so the alert is
            // shown; picking the theme already stored shows none.
            bool bDoWarning = GlobalVariables.gsCurrentTheme != whichTheme.ToString();
            GlobalVariables.gsCurrentTheme = whichTheme.ToString();
            //just in case the user disables this pref
            if (GlobalVariables.gsCurrentTheme == OSAppTheme.Unspecified.ToString())
            {
                Preferences.Remove("UserAppTheme");
            }
            else
                Preferences.Set("UserAppTheme", GlobalVariables.gsCurrentTheme);
            await Application.Current.SavePropertiesAsync();

            // The alert comes before the theme is applied, so outside iOS the user sees it while
            // the old theme is still showing.
            if ((bDoWarning) && (Device.RuntimePlatform != "iOS"))
            {   //inform that a restart is required
                await DisplayAlert("Change Theme", "The new settings has been saved. The app might close...", "OK");
            }

            try
            {
                // The theme is applied last, after its name has been persisted.
                if (e.Value)
                    Xamarin.Forms.Application.Current.UserAppTheme = OSAppTheme.Dark;
                else
                    Xamarin.Forms.Application.Current.UserAppTheme = OSAppTheme.Light;
            }
            catch (Exception dummyX) {; }
        }

        /// <summary>
        /// Clears Sheets and refills it from the data store, with the page's IsBusy flag set for
        /// the duration. If loading fails partway, Sheets keeps whatever was added before the
        /// error.
        /// </summary>
        public async void ExecuteLoadItemsCommand()
        {
            IsBusy = true;
            try
            {
                // Cleared first so that a repeated call does not add the same sheets twice.
                Sheets.Clear();
                var items = await DataStore.GetItemsAsync(true);
                foreach (var it in items)
                {
                    Sheets.Add(it);
                }
            }
            catch (Exception dummyX)
            {; }
            finally
            {
                IsBusy = false;
            }
        }

        //reset all gathered data
        private async void btnClear_Clicked(object sender, EventArgs e)
        {
            // Nothing changes unless the user answers Yes.
            if (await DisplayAlert("Confirm clearing values", "The values of ALL sheets will be deleted (no undo). Is it Ok to continue?", "Yes", "No"))
            {
                //clear global variables
                for (int nSheet = 0; nSheet < GlobalVariables.MAXSHEET; nSheet++)
                {
                    // Each sheet has two teams of two stones, and each stone has three values. If
                    // MAXSHEET were 6, this would reset 6*2*2*3 = 72 values, 24 player IDs and 12
                    // totals.
                    for (int nTeam = 0; nTeam < 2; nTeam++)
                    {
                        for (int nStone = 0; nStone < 2; nStone++)
                        {
                            // Player IDs go to 0. Values and totals go to -1, the same default
                            // that btnLoad_Clicked passes to Preferences.Get for them.
                            GlobalVariables.aSelectedPlayerID[nSheet, nTeam, nStone] = 0;

                            //LSD values
                            GlobalVariables.aLSDValue[nSheet, nTeam, nStone, 0] = -1;
                            GlobalVariables.aLSDValue[nSheet, nTeam, nStone, 1] = -1;
                            GlobalVariables.aLSDValue[nSheet, nTeam, nStone, 2] = -1;
                        }
                        GlobalVariables.aLSDTotalValue[nSheet, nTeam] = -1;
                    }
                }

                //clear actual values on page
                foreach (var p in Sheets)
                {
                    // Only the in-memory copies are cleared. Nothing is removed from Preferences
                    // here, so btnLoad_Clicked can still read the saved values back.
                    p.Value1 = "";
                    p.Value2 = "";
                }
                Sheets.Refresh();

                // The green text shows that the action ran.
                btnClear.TextColor = Color.LightGreen;
            }
        }

        //LOAD ALL SAVED VALUES
        private async void btnLoad_Clicked(object sender, EventArgs e)
        {
            // Copies saved per-sheet values, colours and letters from Preferences into the
            // globals, after a Yes.
            if (await DisplayAlert("Confirm to load values", "The values of ALL sheets will be loaded, overwritting current values (no undo). Is it Ok to continue?", "Yes", "No"))
            {
                //clear global variables
                string strPrefTeam = "";
                string strPrefStone = "";
                string strPrefSheet = "";
                for (int nSheet = 0; nSheet < GlobalVariables.MAXSHEET; nSheet++)
                {
                    strPrefSheet = string.Format(".S{0}", nSheet);
            
                    for (int nTeam = 0; nTeam < 2; nTeam++)
                    {
                        strPrefTeam = string.Format(".S{0}.T{1}",nSheet, nTeam);
                        for (int nStone = 0; nStone < 2; nStone++)
                        {
                            // Keys are the field name followed by .S{sheet}.T{team}.{stone}. For
                            // example, sheet 1, team 0, stone 1 gives "aLSDValue.S1.T0.1.2" for
                            // that stone's third value.
                            strPrefStone = strPrefTeam + string.Format(".{0}",nStone);

                            // Each global is overwritten only when its key exists, so a missing
                            // key keeps the current in-memory value rather than taking the -1
                            // default.
                            if (Preferences.ContainsKey("aLSDPlayer" + strPrefStone))
                                GlobalVariables.aSelectedPlayerID[nSheet, nTeam, nStone] = Preferences.Get("aLSDPlayer" + strPrefStone, -1);

                            //LSD values
                            if (Preferences.ContainsKey("aLSDValue" + strPrefStone + ".0"))
                                GlobalVariables.aLSDValue[nSheet, nTeam, nStone, 0] = Preferences.Get("aLSDValue" + strPrefStone + ".0", -1);
                            if (Preferences.ContainsKey("aLSDValue" + strPrefStone + ".1"))
                                GlobalVariables.aLSDValue[nSheet, nTeam, nStone, 1] = Preferences.Get("aLSDValue" + strPrefStone + ".1", -1);
                            if (Preferences.ContainsKey("aLSDValue" + strPrefStone + ".2"))
                                GlobalVariables.aLSDValue[nSheet, nTeam, nStone, 2] = Preferences.Get("aLSDValue" + strPrefStone + ".2", -1);
                        }
                        // This runs after the stone loop, so strPrefStone still holds the key of
                        // this team's last stone (stone 1).
                        if (Preferences.ContainsKey("aLSDTotal" + strPrefStone))
                            GlobalVariables.aLSDTotalValue[nSheet, nTeam] = Preferences.Get("aLSDTotal" + strPrefStone, -1);

                        if (Preferences.ContainsKey("aSheetColors" + strPrefStone))
                        {
                            // Colours are stored as hex strings and turned back with
                            // Color.FromHex; the fallback is red for team 0 and yellow for team 1.
                            GlobalVariables.aSheetColors[nSheet, nTeam] = Color.FromHex(Preferences.Get("aSheetColors" + strPrefStone, (nTeam == 0) ? (Color.Red).ToHex() : (Color.Yellow).ToHex()));
                        }
                    }

                    //sheet letters
                    if (Preferences.ContainsKey("aSheetLetter" + strPrefSheet))
                        GlobalVariables.aSheetLetter[nSheet] = Preferences.Get("aSheetLetter" + strPrefSheet, string.Format("{0}", (char)(nSheet + 65)));
                }
                Sheets.Refresh();

                btnLoad.TextColor = Color.LightGreen;
            }
        }
        private async void btnSaveConfig_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Write permission is checked first and requested after an explanation. If it is
                // still not granted, the handler does nothing further.
                var status = await Permissions.CheckStatusAsync<Permissions.StorageWrite>();
                if (status != PermissionStatus.Granted)
                {
                    await DisplayAlert("Need storage permission", "This function request storage write permission", "OK");
                    status = await Permissions.RequestAsync<Permissions.StorageWrite>();
                }
                if (status == PermissionStatus.Granted)
                {   //believed that the file transfer must be made by sharing functions
                    // show message box that the app can share if asked for
                    string filename = await DisplayPromptAsync("Save Config", "Select a name for the current settings:", "OK", "Cancel", null, -1, null, string.Format("CurlDistance_Config_{0}", DateTime.Now.ToString("yyyyMMdd")));
                    // Cancel gives null and an emptied field gives an empty string; both skip
                    // writing. The suggested name ends with today's date as yyyyMMdd.
                    if (!string.IsNullOrEmpty(filename))
                    {   //build the output string and file name
                        //01 intro page
                        string outputString = GlobalVariables.gbFirstUse.ToString() + "\n";
                        //02 Precomputed values for results
                        outputString += GlobalVariables.gsStoneRadius.ToString() + "\n";
                        //03 remember last used sheet?
                        outputString += GlobalVariables.gbRememberCurrent.ToString() + "\n";
                        //04 added measured value
                        outputString += GlobalVariables.gsMeasureCorrection.ToString() + "\n";
                        //05 Sheet 1 letter
                        outputString += GlobalVariables.gsFirstLetter.ToString() + "\n";
                        //06 Number of sheets to display
                        outputString += GlobalVariables.gsNumberOfSheets.ToString() + "\n";
                        //07 last used sheet
                        outputString += GlobalVariables.gsCurrentSheet.ToString() + "\n";
                        //08 LSFESign
                        outputString += GlobalVariables.gsLSFESign + "\n";

                        //now the last variables are as many pages as sheets
                        string outputPages = "";
                        // After the eight header lines, each of the MAXSHEET sheets adds three
                        // lines: its letter, then the team 0 colour, then the team 1 colour. With
                        // MAXSHEET of 6 the file has 8 + 18 = 26 lines, each ending in a newline,
                        // in the order btnLoadConfig_Clicked reads them.
                        for (int nSheet = 0; nSheet < GlobalVariables.MAXSHEET; nSheet++)
                        {   //First the letter
                            outputPages += GlobalVariables.aSheetLetter[nSheet] + "\n";
                            //next the color of the hammer team from hex string
                            outputPages += GlobalVariables.aSheetColors[nSheet, 0].ToHex() + "\n";
                            //next the color of the nonhammer team from hex string
                            outputPages += GlobalVariables.aSheetColors[nSheet, 1].ToHex() + "\n";
                        }
                        outputString += outputPages;

                        //define the file name and path
                        string file = Path.Combine(FileSystem.AppDataDirectory, filename + ".cfg");
                        // Any existing file of the same name in the app data folder is
                        // overwritten, and the ".cfg" extension is added to the chosen name.
                        File.WriteAllText(file, outputString);
                        if (await DisplayAlert(" Config saved:", file + "\n\nDo you want to share this file?", "Yes", "No"))
                        {
                            await Share.RequestAsync(new ShareFileRequest
                            {
                                Title = string.Format("Curl Distance Configuration " + filename),
                                File = new ShareFile(file)
                            });
                        }
                    }
                    // Reached whenever permission is granted, even if the name prompt was
                    // cancelled.
                    btnSaveConfig.TextColor = Color.LightGreen;
                }
            }
            catch (Exception dummyX)
            {
                // Any failure in checking permission, prompting, writing or sharing ends here with
                // a single alert.
                await DisplayAlert("Safe Config", "There was en error while trying to safe the configuration.", "OK");
            }
        }
        private async void btnLoadConfig_Clicked(object sender, EventArgs e)
        {
            // Read permission is handled the same way as in btnSaveConfig_Clicked; if it is not
            // granted, nothing is read.
            var status = await Permissions.CheckStatusAsync<Permissions.StorageRead>();
            if (status != PermissionStatus.Granted)
            {
                await DisplayAlert("Need storage permission", "This function request storage read permission", "OK");
                status = await Permissions.RequestAsync<Permissions.StorageRead>();
            }
            if (status == PermissionStatus.Granted)
            {
                try
                {
                    // A null result means the picker was cancelled; the Refresh and the shell
                    // replacement further down still run in that case.
                    var result = await FilePicker.PickAsync();
                    if (result != null)
                    {
                        // The stream is disposed together with the StreamReader that wraps it.
                        var stream = await result.OpenReadAsync();
                        using (var streamReader = new StreamReader(stream))
                        {
                            var text = await streamReader.ReadToEndAsync();
                            // Because every line ends with a newline, the split leaves an empty
                            // last element; for example, a 26-line file gives 27 entries.
                            string[] aData = text.Split('\n');

                            // Lines are read in the order btnSaveConfig_Clicked wrote them.
                            // TryParse sets the global to false or 0 when a line does not parse,
                            // rather than keeping its old value. A file with fewer than eight
                            // lines throws IndexOutOfRangeException, which the catch below
                            // reports.
                            int nIndex = 0;
                            //01 intro page
                            bool.TryParse(aData[nIndex], out GlobalVariables.gbFirstUse);
                            nIndex++;
                            //02 Precomputed values for results
                            int.TryParse(aData[nIndex], out GlobalVariables.gsStoneRadius);
                            nIndex++;
                            //03 Remember last time
                            bool.TryParse(aData[nIndex], out GlobalVariables.gbRememberCurrent);
                            nIndex++;
                            //04 added measured value
                            int.TryParse(aData[nIndex], out GlobalVariables.gsMeasureCorrection);
                            nIndex++;
                            //05 Sheet 1 letter
                            int.TryParse(aData[nIndex], out GlobalVariables.gsFirstLetter);
                            nIndex++;
                            //06 Number of sheets to display
                            int.TryParse(aData[nIndex], out GlobalVariables.gsNumberOfSheets);
                            nIndex++;
                            //07 last used sheet
                            int.TryParse(aData[nIndex], out GlobalVariables.gsCurrentSheet);
                            // The sign line is taken as read, with no check against LSFESigns; an
                            // unknown code later makes the constructor's IndexOf return -1.
                            nIndex++;
                            //08 gsLSFESign
                            GlobalVariables.gsLSFESign = aData[nIndex];
                            nIndex++;

                            // Each pass uses three lines, from two increments in the body and one
                            // in the loop header. Starting at index 8, page 0 reads 8 to 10 and
                            // page 1 starts at 11. The bound checks only the letter line, so a
                            // file cut off after a letter throws on the colour read and lands in
                            // the catch.
                            for (int nPage = 0; ((nPage < GlobalVariables.MAXSHEET) && (nIndex < aData.Count())); nPage++, nIndex++)
                            {
                                GlobalVariables.aSheetLetter[nPage] = aData[nIndex];
                                nIndex++;
                                GlobalVariables.aSheetColors[nPage, 0] = Color.FromHex(aData[nIndex]);
                                nIndex++;
                                GlobalVariables.aSheetColors[nPage, 1] = Color.FromHex(aData[nIndex]);
                            }
                        }
                        btnLoadConfig.TextColor = Color.LightGreen;
                    }
                    Sheets.Refresh();
                    if (Device.RuntimePlatform != "iOS")
                    {
                        // Outside iOS the main page is replaced by a new AppShell instance.
                        Application.Current.MainPage = new AppShell();
                    }
                }
                catch (Exception dummyX)
                {   //User entered a non correct file name
                    // Reached for any exception in picking, reading or parsing. Globals assigned
                    // before the failure keep their new values.
                    await DisplayAlert("Configuration file format", "Unexpected file format - function aborted", "OK");
                }
            }
        }

        //RESET TO CONFIG DEFAULT VALUES
        private async void btnReset_Clicked(object sender, EventArgs e)
        {
            if (await DisplayAlert("Reset Settings", "The settings will be set to system defaults. Is it Ok to continue?", "Yes", "No"))
            {   //just as initial setup - may be modified!
                // Only the unit flag is written to Preferences below; the other defaults change
                // only the in-memory globals, apart from the sign, which OnDisappearing saves.
                GlobalVariables.gbFirstUse = true;
                GlobalVariables.gsRules = 2015;
                GlobalVariables.gsOut = 1996;
                GlobalVariables.gsStoneRadius = 142;
                GlobalVariables.gsMeasureCorrection = 0;
                GlobalVariables.gsMeasureFrom = 610;
                GlobalVariables.gsFirstLetter = 1;
                GlobalVariables.gsNumberOfSheets = 6;
                GlobalVariables.gsCurrentSheet = 0;
                GlobalVariables.gsCurrent = 0;
                GlobalVariables.gbUnitCM = true;
                // The sheets and the settings read the unit from its preference.
                Preferences.Set("UnitCM", GlobalVariables.gbUnitCM);
                GlobalVariables.gsLSFESign = "1F600";
                GlobalVariables.gbRememberCurrent = false;
                // Only the stored theme name changes here; the switches on this page and the app's
                // UserAppTheme stay as they were.
                GlobalVariables.gsCurrentTheme = (OSAppTheme.Dark).ToString();
                Sheets.Refresh();
                btnReset.TextColor = Color.LightGreen;
                //if ios user must restart
                if (Device.RuntimePlatform != "iOS")
                {
                    // As in btnLoadConfig_Clicked, the shell is replaced only outside iOS.
                    Application.Current.MainPage = new AppShell();
                }
            }
        }

        //RESET TO CONFIG CUSTOMIZATION DEFAULT VALUES
        private async void btnReCustomize_Clicked(object sender, EventArgs e)
        {
            if (await DisplayAlert("Reset Customization", "The customization for each sheet will be set to defaults. Is it Ok to continue?", "Yes", "No"))
            {
                for (int nSheet = 0; nSheet < GlobalVariables.MAXSHEET; nSheet++)
                {
                    //reset configuration
                    GlobalVariables.aSheetColors[nSheet, 0] = Color.Red;
                    GlobalVariables.aSheetColors[nSheet, 1] = Color.Yellow;
                    // Letters restart at A: (char)(0 + 65) is 'A', sheet 1 gets 'B', and so on.
                    GlobalVariables.aSheetLetter[nSheet] = string.Format("{0}", (char)(nSheet + 65));
                    GlobalVariables.gbFirstUse = true;
                }
                foreach (var p in Sheets)
                {
                    // SheetID is treated as 1-based, so SheetID 1 reads aSheetLetter[0]. IDs of 0
                    // or above Sheets.Count keep their letter but still get the default colours.
                    if ((p.SheetID > 0) && (p.SheetID <= Sheets.Count))
                        p.SheetLetter = GlobalVariables.aSheetLetter[p.SheetID - 1];
                    p.RedColourBackground = Color.Red;
                    p.YellowColourBackground = Color.Yellow;
                    // White text is paired with the red background and black text with the yellow
                    // one.
                    p.RedColourText = Color.White;
                    p.YellowColourText = Color.Black;
                }
                Sheets.Refresh();
                btnReCustomize.TextColor = Color.LightGreen;
                //if ios user must restart
                if (Device.RuntimePlatform != "iOS")
                {
                    Application.Current.MainPage = new AppShell();
                }
            }
        }

        /// <summary>
        /// gsLSFESign keeps the hex code, not the displayed character. The range check drops the -1
        /// the picker reports when nothing is selected.
        /// </summary>
        private void m_LSFESign_SelectedIndexChanged(object sender, EventArgs e)
        {
            if ((m_LSFESign.SelectedIndex >= 0) && (m_LSFESign.SelectedIndex < LSFESigns.Count))
                GlobalVariables.gsLSFESign = LSFESigns[m_LSFESign.SelectedIndex];
        }

        /// <summary>
        /// Picker changes reach Preferences only here, when the page is left; after saving, the
        /// "updatePreferences" message with value 1 is sent to subscribers.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            //save prefs
            Preferences.Set("LSFESign", GlobalVariables.gsLSFESign);
            // This call is not awaited, so the message below is sent without waiting for the
            // properties to be written.
            Application.Current.SavePropertiesAsync();

            //use messaging centre to update prefs on About page
            MessagingCenter.Send<ResetPage, int>(this, "updatePreferences", 1);
        }
    }
}
