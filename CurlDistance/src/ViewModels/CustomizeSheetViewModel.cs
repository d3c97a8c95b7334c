/*
 * Edits one sheet's letter and two team colours on a page that Shell opens with an "id" query.
 * Setting ItemId starts LoadSheet, which fetches the sheet, keeps the starting values for
 * comparison and marks the current swatches with "O". Every PropertyChanged re-evaluates
 * SaveCommand, which is enabled only when the letter is not blank and something differs from the
 * loaded values. OnSave writes the values back to the sheet, the store and the global letter and
 * colour tables, then returns to the previous page.
 */
using System;
using CurlDistance.Models;
using Xamarin.Forms;

namespace CurlDistance.ViewModels
{
    [QueryProperty(nameof(ItemId), "id")]
    public class CustomizeSheetViewModel : BaseViewModel
    {
        private Sheet thisSheet;
        private string thisId;
        private string sheetletter;
        private Color redValue;
        private Color yellowValue;

        /// <summary>
        /// Marker text for the twelve red-side swatches, "O" on the selected one and "" on the
        /// rest; ybt1 to ybt12 do the same for the yellow side.
        /// </summary>
        private string rbt1 = "";
        private string rbt2 = "";
        private string rbt3 = "";
        private string rbt4 = "";
        private string rbt5 = "";
        private string rbt6 = "";
        private string rbt7 = "";
        private string rbt8 = "";
        private string rbt9 = "";
        private string rbt10 = "";
        private string rbt11 = "";
        private string rbt12 = "";
        private string ybt1 = "";
        private string ybt2 = "";
        private string ybt3 = "";
        private string ybt4 = "";
        private string ybt5 = "";
        private string ybt6 = "";
        private string ybt7 = "";
        private string ybt8 = "";
        private string ybt9 = "";
        private string ybt10 = "";
        private string ybt11 = "";
        private string ybt12 = "";

        public Command SaveCommand { get; }
        public Command CancelCommand { get; }

        public CustomizeSheetViewModel()
        {
            SaveCommand = new Command(OnSave, ValidateSave);
            CancelCommand = new Command(OnCancel);
            // Any property change, including the swatch markers, makes the Save button re-query
            // ValidateSave.
            this.PropertyChanged +=
                (_, __) => SaveCommand.ChangeCanExecute();
        }

        /// <summary>
        /// Example: with letter "B" and loaded letter "A", saving is allowed; with no change, or a
        /// blank or whitespace letter, it is not.
        /// </summary>
        private bool ValidateSave()
        {
            return !String.IsNullOrWhiteSpace(sheetletter) &&
            (sheetletter != Oldsheetletter || redValue != OldredValue || yellowValue != OldyellowValue);
        }

        public string ItemId
        {
            get
            {
                return thisId;
            }
            set
            {
                thisId = value;
                // LoadSheet is async void, so the setter returns before the sheet has loaded.
                LoadSheet(value);
            }
        }

        public async void LoadSheet(string itemId)
        {
            try
            {
                thisSheet = await DataStore.GetItemAsync(itemId);
                // The chained assignment stores the old value before the property setter notifies,
                // so ValidateSave sees no change and Save stays disabled right after loading.
                SheetLetter = Oldsheetletter = thisSheet.SheetLetter;
                RedColour = OldredValue = thisSheet.RedColourBackground;
                YellowColour = OldyellowValue = thisSheet.YellowColourBackground;
				// Runs after both colours are set, so the markers match the loaded sheet. A
				// failure such as a null sheet is swallowed, and the fields keep their defaults.
				SetTextColor();
			}
			catch (Exception)
            {
            }
        }

        public string SheetLetter
        {
            get => sheetletter;
            set => SetProperty(ref sheetletter, value);
        }

        public Color RedColour
        {
            get => redValue;
            set => SetProperty(ref redValue, value);
        }
        public Color YellowColour
        {
            get => yellowValue;
            set => SetProperty(ref yellowValue, value);
        }

        public string RBT1
        {
            get => rbt1;
            set => SetProperty(ref rbt1, value);
        }
        public string RBT2
        {
            get => rbt2;
            set => SetProperty(ref rbt2, value);
        }
        public string RBT3
        {
            get => rbt3;
            set => SetProperty(ref rbt3, value);
        }
        public string RBT4
        {
            get => rbt4;
            set => SetProperty(ref rbt4, value);
        }
        public string RBT5
        {
            get => rbt5;
            set => SetProperty(ref rbt5, value);
        }
        public string RBT6
        {
            get => rbt6;
            set => SetProperty(ref rbt6, value);
        }
        public string RBT7
        {
            get => rbt7;
            set => SetProperty(ref rbt7, value);
        }
        public string RBT8
        {
            get => rbt8;
            set => SetProperty(ref rbt8, value);
        }
        public string RBT9
        {
            get => rbt9;
            set => SetProperty(ref rbt9, value);
        }
        public string RBT10
        {
            get => rbt10;
            set => SetProperty(ref rbt10, value);
        }
        public string RBT11
        {
            get => rbt11;
            set => SetProperty(ref rbt11, value);
        }
        public string RBT12
        {
            get => rbt12;
            set => SetProperty(ref rbt12, value);
        }
        public string YBT1
        {
            get => ybt1;
            set => SetProperty(ref ybt1, value);
        }
        public string YBT2
        {
            get => ybt2;
            set => SetProperty(ref ybt2, value);
        }
        public string YBT3
        {
            get => ybt3;
            set => SetProperty(ref ybt3, value);
        }
        public string YBT4
        {
            get => ybt4;
            set => SetProperty(ref ybt4, value);
        }
        public string YBT5
        {
            get => ybt5;
            set => SetProperty(ref ybt5, value);
        }
        public string YBT6
        {
            get => ybt6;
            set => SetProperty(ref ybt6, value);
        }
        public string YBT7
        {
            get => ybt7;
            set => SetProperty(ref ybt7, value);
        }
        public string YBT8
        {
            get => ybt8;
            set => SetProperty(ref ybt8, value);
        }
        public string YBT9
        {
            get => ybt9;
            set => SetProperty(ref ybt9, value);
        }
        public string YBT10
        {
            get => ybt10;
            set => SetProperty(ref ybt10, value);
        }
        public string YBT11
        {
            get => ybt11;
            set => SetProperty(ref ybt11, value);
        }
        public string YBT12
        {
            get => ybt12;
            set => SetProperty(ref ybt12, value);
        }

        /// <summary>
        /// Second accessor over the same yellowValue field. Writes through it raise PropertyChanged
        /// under the name "YBC", not "YellowColour".
        /// </summary>
        public Color YBC
        {
            get => yellowValue;
            set => SetProperty(ref yellowValue, value);
        }

        private string Oldsheetletter;
        private Color OldredValue;
        private Color OldyellowValue;

		/// <summary>
		/// Compares exact Color values against twelve fixed swatches, the sixth being a hex colour.
		/// A colour outside the twelve leaves every marker blank. Within this class only LoadSheet
		/// calls this method.
		/// </summary>
		public void SetTextColor()
		{
			RBT1 = (RedColour == Color.Red ? "O" : "");
			RBT2 = (RedColour == Color.Blue ? "O" : "");
			RBT3 = (RedColour == Color.Green ? "O" : "");
			RBT4 = (RedColour == Color.DarkViolet ? "O" : "");
			RBT5 = (RedColour == Color.DarkRed ? "O" : "");
			RBT6 = (RedColour == Color.FromHex("1A1A1A") ? "O" : "");
			RBT7 = (RedColour == Color.Yellow ? "O" : "");
			RBT8 = (RedColour == Color.LightBlue ? "O" : "");
			RBT9 = (RedColour == Color.LightGreen ? "O" : "");
			RBT10 = (RedColour == Color.Silver ? "O" : "");
			RBT11 = (RedColour == Color.Orange ? "O" : "");
			RBT12 = (RedColour == Color.White ? "O" : "");
			YBT1 = (YellowColour == Color.Red ? "O" : "");
			YBT2 = (YellowColour == Color.Blue ? "O" : "");
			YBT3 = (YellowColour == Color.Green ? "O" : "");
			YBT4 = (YellowColour == Color.DarkViolet ? "O" : "");
			YBT5 = (YellowColour == Color.DarkRed ? "O" : "");
			YBT6 = (YellowColour == Color.FromHex("1A1A1A") ? "O" : "");
			YBT7 = (YellowColour == Color.Yellow ? "O" : "");
			YBT8 = (YellowColour == Color.LightBlue ? "O" : "");
			YBT9 = (YellowColour == Color.LightGreen ? "O" : "");
			YBT10 = (YellowColour == Color.Silver ? "O" : "");
			YBT11 = (YellowColour == Color.Orange ? "O" : "");
			YBT12 = (YellowColour == Color.White ? "O" : "");
		}

		private async void OnCancel()
        {
            await Shell.Current.GoToAsync("..");
        }

        async void OnSave()
        {
            if (thisSheet != null)
            {
                thisSheet.SheetLetter = SheetLetter;
                thisSheet.RedColourBackground = RedColour;
                // Same text-colour thresholds the store uses when it creates sheets, so a saved
                // sheet matches a freshly created one.
                thisSheet.RedColourText = (RedColour.Luminosity <= 0.5) ? Color.White : Color.Black;
                thisSheet.YellowColourBackground = YellowColour;
                thisSheet.YellowColourText = (YellowColour.Luminosity < 0.5) ? Color.White : Color.Black;
                try
                {
                    await DataStore.UpdateItemAsync(thisSheet);
                    // Guards the SheetID - 1 index into the global tables; a failed update skips
                    // the global write, and its exception is swallowed.
                    if (thisSheet.SheetID > 0)
                    {
                        GlobalVariables.aSheetLetter[thisSheet.SheetID - 1] = SheetLetter;
                        GlobalVariables.aSheetColors[thisSheet.SheetID - 1, 0] = RedColour;
                        GlobalVariables.aSheetColors[thisSheet.SheetID - 1, 1] = YellowColour;
                    }
                }
                catch (Exception)
                {
                }
            }
            // This will pop the current page off the navigation stack
            await Shell.Current.GoToAsync("..");
        }
    }
}
