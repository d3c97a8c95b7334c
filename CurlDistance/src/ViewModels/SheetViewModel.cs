/*
 * Holds one sheet's letter, colours and two value strings for the sheet page. The caller sets
 * SheetID and then calls LoadItem, which finds the store item with that number and copies its
 * fields here. SetValues stages the two values, and SaveItem writes everything back to the same
 * store item. OnOverview opens the overview page.
 */
using System;

using Xamarin.Essentials;
using Xamarin.Forms;

using CurlDistance.Models;

namespace CurlDistance.ViewModels
{
    [QueryProperty(nameof(Id), nameof(Id))]
    public class SheetViewModel : BaseViewModel
    {
        /// <summary>
        /// Store id found by LoadItem; SaveItem depends on it, so SaveItem needs LoadItem to have
        /// run first.
        /// </summary>
        private string itemId;

        private int sheetID;
        private string sheetletter;
        private Color redColourBackground;
        private Color yellowColourBackground;
        private Color redColourText;
        private Color yellowColourText;
        private string redValue;
        private string yellowValue;
        public string Id { get; set; }
        public Command OverviewCommand { get; }

        public SheetViewModel()
        {
            // Built once, while SheetLetter is still null, so the title is "Sheet " and does not
            // follow later letter changes.
            Title = "Sheet " + SheetLetter;
            OverviewCommand = new Command(OnOverview);
        }
        public int SheetID
        {
            get => sheetID;
            // Plain setter with no change notification.
            set { sheetID = value; }
        }
        public string SheetLetter
        {
            get => sheetletter;
            set => SetProperty(ref sheetletter, value);
        }
        public Color RedColourBackground
        {
            get => redColourBackground;
            set => SetProperty(ref redColourBackground, value);
        }
        public Color RedColourText
        {
            get => redColourText;
            set => SetProperty(ref redColourText, value);
        }
        public Color YellowColourBackground
        {
            get => yellowColourBackground;
            set => SetProperty(ref yellowColourBackground, value);
        }
        public Color YellowColourText
        {
            get => yellowColourText;
            set => SetProperty(ref yellowColourText, value);
        }
        public void SetColour(Color rb, Color rt, Color yb, Color yt)
        {
            RedColourBackground = rb;
            RedColourText = rt;
            YellowColourBackground = yb;
            YellowColourText = yt;
        }
        /// <summary>
        /// A lone "." counts as no value and is stored as "", so SaveItem writes an empty Value1 or
        /// Value2.
        /// </summary>
        public void SetValues(string rv, string yv)
        {
            if (rv == ".")
                redValue = "";
            else
                redValue = rv;
            if (yv == ".")
                yellowValue = "";
            else
                yellowValue = yv;
        }

        public async void LoadItem()
        {
            try
            {
                var items = await DataStore.GetItemsAsync(true);
                // Scans every item for a matching SheetID, and a later match overwrites an earlier
                // one. With no match, itemId keeps its previous value or stays null, the next
                // lookup yields null, and the NullReferenceException that follows is swallowed.
                foreach (var item in items)
                {
                    if (item.SheetID == SheetID)
                    {
                        itemId = item.Id;
                    }
                }
                var thisItem = await DataStore.GetItemAsync(itemId);
                Id = thisItem.Id;
                SheetID = thisItem.SheetID;
                SheetLetter = thisItem.SheetLetter;
                RedColourBackground = thisItem.RedColourBackground;
                RedColourText = thisItem.RedColourText;
                YellowColourBackground = thisItem.YellowColourBackground;
                YellowColourText = thisItem.YellowColourText;
            }
            catch (Exception)
            {
            }
        }
        public async void SaveItem()
        {
            try
            {
                // Looks up the item found by LoadItem. If itemId is null or unknown, the null
                // result throws on the next line and the save is silently dropped.
                var thisItem = await DataStore.GetItemAsync(itemId);
                thisItem.SheetID = SheetID;
                thisItem.SheetLetter = SheetLetter;
                thisItem.RedColourBackground = RedColourBackground;
                thisItem.RedColourText = RedColourText;
                thisItem.YellowColourBackground = YellowColourBackground;
                thisItem.YellowColourText = YellowColourText;
                thisItem.Value1 = redValue;
                thisItem.Value2 = yellowValue;
                await DataStore.UpdateItemAsync(thisItem);
            }
            catch (Exception)
            {
            }
        }
        private async void OnOverview(object obj)
        {
            // Pushes OverviewPage onto the Shell navigation stack.
            await Shell.Current.GoToAsync("OverviewPage");
        }
    }
}
