/*
 * Backs the sheet overview list. It loads sheets from the data store and adds locally built ones
 * until the list reaches the configured sheet count. A tap or a selection either opens the
 * customize page for that sheet or makes it the current sheet and navigates back, depending on a
 * customize toggle that OnCustomize flips.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;

using Xamarin.Forms;

using CurlDistance.Models;
using CurlDistance.Views;


namespace CurlDistance.ViewModels
{
    public class OverviewModel : BaseViewModel
    {
        private Sheet _selectedItem;
        private bool _bDoCustomize;

        public ObservableCollection<Sheet> Sheets { get; set; }
        public Command LoadItemsCommand { get; set; }
        public Command CustomizeCommand { get; set; }
        public Command<Sheet> ItemTapped { get; }

        public OverviewModel()
        {
            Title = "Overview";
            Sheets = new ObservableCollection<Sheet>();
            ItemTapped = new Command<Sheet>(OnItemSelected);
            CustomizeCommand = new Command(OnCustomize);
            LoadItemsCommand = new Command(ExecuteLoadItemsCommand);
            // Starts loading at construction. The method is async void, so the list fills after
            // the constructor returns.
            ExecuteLoadItemsCommand();
        }

        public async void ExecuteLoadItemsCommand()
        {
            IsBusy = true;

            try
            {
                // Cleared before the await, so the list stays briefly empty while the fetch runs.
                Sheets.Clear();
                var sheets = await DataStore.GetItemsAsync(true);
                foreach (var sheet in sheets)
                {
                    Sheets.Add(sheet);
                }
                if (Sheets.Count < GlobalVariables.gsNumberOfSheets)
                {
                    // Example: with 6 configured sheets and 4 from the store, sheets 5 and 6 are
                    // built here. They are added only to this collection, not to the data store.
                    for (int x = Sheets.Count; x < GlobalVariables.gsNumberOfSheets; ++x)
                    {
                        Sheet newSheet = new Sheet();
                        newSheet.SheetLetter = GlobalVariables.aSheetLetter[x];
                        newSheet.SheetID = x + 1;
                        newSheet.Id = newSheet.SheetID.ToString() + Guid.NewGuid().ToString();
                        newSheet.RedColourBackground = GlobalVariables.aSheetColors[x, 0];
                        newSheet.YellowColourBackground = GlobalVariables.aSheetColors[x, 1];
                        newSheet.RedColourText = (newSheet.RedColourBackground.Luminosity <= 0.5) ? Color.White : Color.Black;
                        newSheet.YellowColourText = (newSheet.YellowColourBackground.Luminosity < 0.5) ? Color.White : Color.Black;
                        newSheet.Value1 = "";
                        newSheet.Value2 = "";
                        Sheets.Add(newSheet);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Runs on success and after a swallowed exception, so the busy flag never stays
                // set.
                IsBusy = false;
            }
        }
        public void OnAppearing()
        {
            IsBusy = true;
            // A null selection clears the highlighted item, and OnItemSelected returns at once for
            // null.
            SelectedItem = null;
        }
        public Sheet SelectedItem
        {
            get => _selectedItem;
            set
            {
                SetProperty(ref _selectedItem, value);
                // Runs on every set, even when SetProperty found the same value and raised
                // nothing.
                OnItemSelected(value);
            }
        }
        public bool DoCustomize
        {
            get => _bDoCustomize;
            set
            {
                SetProperty(ref _bDoCustomize, value);
            }
        }
        private void OnCustomize(object obj)
        {
            // Flips the backing field directly, so no PropertyChanged is raised for DoCustomize.
            _bDoCustomize = !_bDoCustomize;
        }
        private async void OnItemSelected(Sheet sheet)
        {
            if (sheet == null)
                return;

            if (_bDoCustomize)
            {
                // The sheet's Id travels as the "id" query value that CustomizeSheetViewModel
                // receives through its ItemId.
                await Shell.Current.GoToAsync($"CustomizeSheetPage?id={sheet.Id}");
            }
            else
            {
                // Publishes the chosen sheet through the shared global before navigating back.
                GlobalVariables.gsCurrentSheet = sheet.SheetID;
                await Shell.Current.GoToAsync($"..");
            }
        }
    }
}
