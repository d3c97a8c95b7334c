/*
 * Keeps sheets in an in-memory list that lives only as long as the store object. The constructor
 * seeds one sheet for each configured sheet from the global letter and colour tables. Every method
 * finishes synchronously and wraps its result in a completed task, and every CRUD method reports
 * true.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

using CurlDistance.Models;

using Xamarin.Forms;

namespace CurlDistance.Services
{
    public class MockDataStore : IDataStore<Sheet>
    {
        readonly List<Sheet> sheets;

        public MockDataStore()
        {
            sheets = new List<Sheet>();

            // Builds gsNumberOfSheets sheets. aSheetLetter and aSheetColors must hold at least
            // that many entries, or the indexing throws.
            for (int x = 0; x < GlobalVariables.gsNumberOfSheets; ++x)
            {
                Sheet newSheet = new Sheet();
                newSheet.SheetLetter = GlobalVariables.aSheetLetter[x];
                newSheet.SheetID = x + 1;
                newSheet.Id = newSheet.SheetID.ToString() + Guid.NewGuid().ToString();
                newSheet.RedColourBackground = GlobalVariables.aSheetColors[x, 0];
                newSheet.YellowColourBackground = GlobalVariables.aSheetColors[x, 1];
                // White text goes on dark backgrounds. At a luminosity of exactly 0.5 the red side
                // still gets white while the yellow side gets black, because the two comparisons
                // differ.
                newSheet.RedColourText = (newSheet.RedColourBackground.Luminosity <= 0.5) ? Color.White : Color.Black;
                newSheet.YellowColourText = (newSheet.YellowColourBackground.Luminosity < 0.5) ? Color.White : Color.Black;
                newSheet.Value1 = "";
                newSheet.Value2 = "";
                sheets.Add(newSheet);
            }
        }

        public async Task<bool> AddItemAsync(Sheet sheet)
        {
            sheets.Add(sheet);

            return await Task.FromResult(true);
        }

        public async Task<bool> UpdateItemAsync(Sheet sheet)
        {
            // An id that matches nothing gives null, and the assignments below then throw. SheetID
            // and Id themselves are never overwritten.
            var oldItem = sheets.Where((Sheet arg) => arg.Id == sheet.Id).FirstOrDefault();
            oldItem.SheetLetter = sheet.SheetLetter;
            oldItem.RedColourBackground = sheet.RedColourBackground;
            oldItem.YellowColourBackground = sheet.YellowColourBackground;
            oldItem.RedColourText = sheet.RedColourText;
            oldItem.YellowColourText = sheet.YellowColourText;
            oldItem.Value1 = sheet.Value1;
            oldItem.Value2 = sheet.Value2;

            return await Task.FromResult(true);
        }

        public async Task<bool> DeleteItemAsync(string id)
        {
            var oldItem = sheets.Where((Sheet arg) => arg.Id == id).FirstOrDefault();
            // When no sheet matches, Remove(null) changes nothing, yet the method still reports
            // true.
            sheets.Remove(oldItem);

            return await Task.FromResult(true);
        }

        public async Task<Sheet> GetItemAsync(string id)
        {
            return await Task.FromResult(sheets.FirstOrDefault(s => s.Id == id));
        }

        public async Task<IEnumerable<Sheet>> GetItemsAsync(bool forceRefresh = false)
        {
            // forceRefresh is ignored, and callers receive the store's own list and the same Sheet
            // instances.
            return await Task.FromResult(sheets);
        }
    }
}
