/*
 * UI tests for changing a sheet's letter and stone colours, reached from the overview through
 * Customize. Customize opens the page for the tapped sheet row and returns the Phone helper, so
 * that taps and values can be chained.
 */
using System.Linq;
using CurlDistance.Views;
using Xunit;

namespace CurlDistance.Tests
{
	public class CustomizeTests
	{
		static Phone Customize(string row)
		{
			var phone = Phone.OnSheets().Tap("Overview").Tap("Customize");
			Assert.Equal("Customizing sheets...", phone.Title);
			return phone.Tap("row: label \"" + row + "\"");
		}

		[Fact]
		public void SavedLetterAndColoursChangeTheOverviewTabAndSheet()
		{
			var phone = Customize("B");
			Assert.IsType<CustomizeSheetPage>(phone.Page);
			Assert.Contains("entry \"B\"", phone.Lines);
			Assert.Contains("button \"O\" [Red]", phone.Lines);
			Assert.Contains("button \"O\" [Yellow]", phone.Lines);
			Assert.Contains("button \"Save\" (off)", phone.Lines);

			// Nordwest is expected back as Nordwe, six characters. Green and White then colour the
			// list row, the tab name and the sheet's CW and CCW buttons.
			phone.Set("entry", "Nordwest").Tap("button \"\" [Green]").Tap("button \"\" [White]", 1);
			Assert.Contains("button \"O\" [Green]", phone.Lines);
			phone.Tap("Save");
			Assert.Equal("Customizing sheets...", phone.Title);
			Assert.Contains("row: label \"Nordwe\" | colour Green | colour White", phone.Lines);

			phone.Tap("Customize").Tap("row: label \"Nordwe\"");
			Assert.Contains("tab: Nordwe (selected)", phone.Lines);
			Assert.Contains("button \"CW\" [Green]", phone.Lines);
			Assert.Contains("button \"CCW\" [White]", phone.Lines);
		}

		[Fact]
		public void CancelKeepsTheSheetAndABlankLetterCannotBeSaved()
		{
			var phone = Customize("C");
			phone.Set("entry", " ");
			Assert.Contains("button \"Save\" (off)", phone.Lines);
			phone.Set("entry", "X").Tap("button \"\" [Blue]").Tap("Cancel");
			Assert.Contains("row: label \"C\" | colour Red | colour Yellow", phone.Lines);
			// Index 2 of aSheetLetter is sheet C, after A at 0 and B at 1. Cancel left its letter
			// unchanged.
			Assert.Equal("C", GlobalVariables.aSheetLetter[2]);
		}
	}
}
