/*
 * Lists sheets loaded from a data store and tops the list up to a configured count with new sheets
 * built from global letter and colour tables, saving each new one. A command toggles the page
 * between selection mode and customizing mode. In selection mode, tapping a sheet stores its
 * zero-based index in global state and navigates back. In customizing mode, tapping a sheet opens
 * a customize page for it by Id. The page refreshes on an "updateSheet" message and sends
 * "ReturnFromOverview" with the current index when it disappears.
 */
using System;
using System.Diagnostics;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CurlDistance.Models;
using CurlDistance.Services;
using Xamarin.Essentials;
using System.IO;
using System.Linq;

namespace CurlDistance.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OverviewPage : ContentPage
    {
        /// <summary>
        /// Backing flag for customizing mode, read directly by the message handler, OnAppearing and
        /// the selection handler.
        /// </summary>
        public bool bDoCustomize = false;
        public bool DoCustomize { get => bDoCustomize; set => bDoCustomize = value; }
        /// <summary>
        /// Resolved through DependencyService on every access rather than stored.
        /// </summary>
        public IDataStore<Sheet> DataStore => DependencyService.Get<IDataStore<Sheet>>();
        public ObservableCollectionPropertyNotify<Sheet> Sheets { get; private set; }
        public Command CustomizeCommand { get; set; }

        public OverviewPage()
        {
            InitializeComponent();

            Title = "Overview";

            Sheets = new ObservableCollectionPropertyNotify<Sheet>();
            CustomizeCommand = new Command(OnCustomize);

            // Binding to the page itself lets the XAML reach Sheets and CustomizeCommand.
            BindingContext = this;

            // The method is async void, so the constructor does not wait and the list fills in
            // after construction.
            ExecuteLoadItemsCommand();

            // Refresh only runs in customizing mode, but bindings are reapplied on every message.
            MessagingCenter.Subscribe<CustomizeSheetPage, int>(this, "updateSheet", (obj, item) =>
            {
                if (bDoCustomize)
                {
                    // application returned from sheet customization -> reflect name changes after customization
                    Sheets.Refresh();
                }
                // update because of ordering of colours beeing changed!
                this.ApplyBindings();
            });
        }

        public async void ExecuteLoadItemsCommand()
        {
            IsBusy = true;

            try
            {
                // Clearing first keeps a repeated load from duplicating sheets.
                Sheets.Clear();
                var items = await DataStore.GetItemsAsync(true);

                foreach (var item in items)
                {
                    Sheets.Add(item);
                }

                // Only the missing sheets are created, e.g. with 3 stored and gsNumberOfSheets of
                // 5, i runs 3 and 4, giving SheetID 4 and 5 and using table row 3 and 4.
                if (Sheets.Count < GlobalVariables.gsNumberOfSheets)
                {
                    for (int i = Sheets.Count; i < GlobalVariables.gsNumberOfSheets; i++)
                    {
                        // add new sheet here!
                        Sheet newSheet = new Sheet();

                        newSheet.SheetLetter = GlobalVariables.aSheetLetter[i];
                        newSheet.SheetID = i + 1;
                        // The Id is the SheetID digits followed by a new GUID, so it stays
                        // distinct even when sheet numbers repeat.
                        newSheet.Id = newSheet.SheetID.ToString() + Guid.NewGuid().ToString();
                        newSheet.RedColourBackground = GlobalVariables.aSheetColors[i, 0];
                        newSheet.YellowColourBackground = GlobalVariables.aSheetColors[i, 1];
                        // Text turns white on dark backgrounds; at exactly 0.5 luminosity red text
                        // is white because of the <= test, while yellow text is black because of
                        // the < test.
                        newSheet.RedColourText = newSheet.RedColourBackground.Luminosity <= 0.5 ? Color.White : Color.Black;
                        newSheet.YellowColourText = newSheet.YellowColourBackground.Luminosity < 0.5 ? Color.White : Color.Black;
                        newSheet.Value1 = "";
                        newSheet.Value2 = "";

                        Sheets.Add(newSheet);
                        await DataStore.AddItemAsync(newSheet);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are only written to debug output, and whatever sheets were already
                // added stay in the list.
                Debug.WriteLine(ex);
            }
            finally
            {
                IsBusy = false;
            }
        }

        private void OnCustomize(object obj)
        {
            // Each call flips the mode, swapping the customize controls with the clear/export
            // buttons and the sheet list.
            bDoCustomize = !bDoCustomize;
            lblCustomize.IsVisible = bDoCustomize;
            CustomizeScrollView.IsVisible = bDoCustomize;
            btnClear.IsVisible = !bDoCustomize;
            btnExport.IsVisible = !bDoCustomize;
            SheetScrollView.IsVisible = !bDoCustomize;

            Title = bDoCustomize ? "Customizing sheets..." : "Overview";

            Sheets.Refresh();
            this.ApplyBindings();
        }

        private async void OnCollectionViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Sheet click = null;
            // An empty selection, such as the one produced by resetting SelectedItem, leaves click
            // null and returns early.
            if (e.CurrentSelection.Count > 0)
            {
                click = e.CurrentSelection[0] as Sheet;
            }

            if (click == null)
            {
                return;
            }

            if (bDoCustomize)
            {
                // SelectedItem is reset after navigation so the same sheet can be tapped again.
                await Shell.Current.GoToAsync($"CustomizeSheetPage?id={click.Id}");
                ((CollectionView)sender).SelectedItem = null;
            }
            else
            {
                // SheetID is one-based, so SheetID 3 selects index 2, and a non-positive ID falls
                // back to 0.
                if (click.SheetID > 0)
                {
                    GlobalVariables.gsCurrentSheet = click.SheetID - 1;
                }
                else
                {
                    GlobalVariables.gsCurrentSheet = 0;
                }

                await Shell.Current.GoToAsync("..");
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // re-render and bind all sheets
            if (bDoCustomize)
            {
                Sheets.Refresh();
            }
            this.ApplyBindings();
        }

        private async void btnExport_Clicked(object sender, EventArgs e)
        {
            string filecontent = "";
            // The file name carries a local timestamp in year-month-day_hour-minute-second form.
            string filename = $"CurlDistance_{DateTime.Now.ToString("yyyyMMdd_HHmmss")}.csv";

            // Each sheet yields two quoted, semicolon-separated rows for index 1 and 2, and only
            // the first row carries the sheet letter.
            foreach (var item in Sheets)
            {
                filecontent += string.Format("\"{0}\";\"{1}\";\"{2}\";\"{3}\";\"{4}\";\"{5}\";\"{6}\"\n", item.SheetLetter, "CW", item.GetSingleValue(1, 1), "CCW", item.GetSingleValue(1, 2), item.GetStringValue(1, false), item.GetLSFE(1) ? "LSFE" : "");
                filecontent += string.Format("\"{0}\";\"{1}\";\"{2}\";\"{3}\";\"{4}\";\"{5}\";\"{6}\"\n", "", "CW", item.GetSingleValue(2, 1), "CCW", item.GetSingleValue(2, 2), item.GetStringValue(2, false), item.GetLSFE(2) ? "LSFE" : "");
            }

            if (await DisplayAlert("Data Export", $"Share the file {filename} with the appropriate application.", "OK", "Cancel"))
            {
                // The file is written to the cache directory only after the user confirms.
                string fn = Path.Combine(FileSystem.CacheDirectory, filename);
                File.WriteAllText(fn, filecontent);

                await Share.RequestAsync(new ShareFileRequest
                {
                    Title = String.Format("Curl Distance Data {0}",DateTime.Today.ToString()),
                    File = new ShareFile(fn)
                });
            }

        }

        private async void btnClear_Clicked(object sender, EventArgs e)
        {
            if (await DisplayAlert("Confirm clearing values", "The values of ALL sheets will be deleted (no undo). Is it Ok to continue?", "Yes", "No"))
            {
                // Every slot up to MAXSHEET is reset, not just displayed sheets; -1 marks an empty
                // distance value and 0 an unselected player.
                for (int s = 0; s < GlobalVariables.MAXSHEET; s++)
                {
                    for (int c = 0; c < 2; c++)
                    {
                        for (int shoot = 0; shoot < 2; shoot++)
                        {
                            GlobalVariables.aSelectedPlayerID[s, c, shoot] = 0;
                            GlobalVariables.aLSDValue[s, c, shoot, 0] = -1;
                            GlobalVariables.aLSDValue[s, c, shoot, 1] = -1;
                            GlobalVariables.aLSDValue[s, c, shoot, 2] = -1;
                        }

                        GlobalVariables.aLSDTotalValue[s, c] = -1;
                    }
                }

                // The displayed values are blanked as well, then Refresh redraws the list.
                foreach (var item in Sheets)
                {
                    item.Value1 = "";
                    item.Value2 = "";
                }

                Sheets.Refresh();
            }
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Passes the zero-based current sheet index to subscribers when the page is left.
            MessagingCenter.Send<OverviewPage, int>(this, "ReturnFromOverview", GlobalVariables.gsCurrentSheet);
        }
    }
}
