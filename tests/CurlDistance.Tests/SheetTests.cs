/*
 * Measures stones on the first sheet through the keypad and checks the rendered stone buttons and
 * the labels around the entry. The helpers find rows by offset from two anchors, the first CW
 * button and the "cm" unit label, so a change of layout shifts every check. Each expected length
 * is the reading plus the 14.2cm default radius.
 */
using CurlDistance.Views;
using Xunit;

namespace CurlDistance.Tests
{
	/// <summary>
	/// The measuring jobs on a sheet made by the shell, through its buttons.
	/// </summary>
	public class SheetTests
	{
		// The order of the stone buttons in the sheet's first rows.
		const int RedCW = 0, RedCCW = 1, YellowCW = 2, YellowCCW = 3;

		/// <summary>
		/// Stone buttons sit four lines past the first CW button, in the order of the constants
		/// above.
		/// </summary>
		static string Stone(Phone phone, int stone) => phone.Lines[Index(phone, "button \"CW\"") + 4 + stone];

		static int Index(Phone phone, string line) => System.Array.FindIndex(phone.Lines, l => l.StartsWith(line));

		/// <summary>
		/// Even stones are CW and odd ones CCW, and stone / 2 picks the pair: YellowCCW (3) taps
		/// the second CCW button (nth 1).
		/// </summary>
		static void Select(Phone phone, int stone) => phone.Tap(stone % 2 == 0 ? "CW" : "CCW", stone / 2);

		static string Entry(Phone phone) => phone.Lines[Index(phone, "label \"cm\"") - 1];

		static string Detail(Phone phone) => phone.Lines[Index(phone, "label \"cm\"") + 1];

		[Fact]
		public void SingleMeasurementAddsTheRadius()
		{
			var phone = Phone.OnSheets();
			Assert.IsType<SheetPage>(phone.Page);
			phone.Keys("1", "2", "3", "OK");
			Assert.Equal("button \"26.5cm\" [Red]", Stone(phone, RedCW));
			// Keys 1, 2, 3 make 12.3cm, and adding the 14.2cm radius gives 26.5cm.
			Assert.Equal("label \"12.3cm+radius = 26.5cm\"", Detail(phone));

			Select(phone, RedCCW);
			phone.Keys("4", "5", ".", "6", "OK");
			Assert.Equal("button \"59.8cm\" [Red]", Stone(phone, RedCCW));
		}

		[Fact]
		public void DoubleMeasurementFindsTheCentreOrWarns()
		{
			var phone = Phone.OnSheets();
			// +M2 separates two readings of the same stone, here 50.0cm and 60.0cm.
			phone.Keys("5", "0", "0", "+M2", "6", "0", "0", "OK");
			Assert.StartsWith("button \"13.3cm\"", Stone(phone, RedCW));

			// Two readings that cannot both touch the stone.
			Select(phone, RedCCW);
			phone.Keys("5", "0", "+M2", "6", "0", "OK");
			Assert.Contains("!! Impossible values", phone.Render());
			phone.Answer("1");
			Assert.Equal("button \"\" [Red]", Stone(phone, RedCCW));

			// The stone does not cover the pin: kept on "Continue anyway", cleared on "Clear values".
			Select(phone, YellowCW);
			phone.Keys("6", "1", "0", "+M2", "6", "1", "0", "OK");
			Assert.Contains("!! Check your values", phone.Render());
			phone.Answer("Continue anyway");
			Assert.StartsWith("button \"18.4cm\"", Stone(phone, YellowCW));

			Select(phone, YellowCCW);
			phone.Keys("6", "1", "0", "+M2", "6", "1", "0", "OK");
			phone.Answer("Clear values");
			Assert.Equal("button \"\" [Yellow]", Stone(phone, YellowCCW));
		}

		[Fact]
		public void LowerTeamTotalCarriesTheLastStoneSymbolInItsColour()
		{
			var phone = Phone.OnSheets();
			phone.Keys("1", "2", "3", "OK");
			Select(phone, RedCCW);
			phone.Keys("4", "5", "6", "OK");
			Select(phone, YellowCW);
			phone.Keys("3", "0", "0", "OK");
			// With one Yellow stone still unmeasured, the second total shows only a dot.
			Assert.Equal("label \".\"", phone.Lines[Index(phone, "label") + 1]);
			Select(phone, YellowCCW);
			phone.Keys("1", "0", "0", "OK");

			// Red has 26.5+59.8 = 86.3cm and Yellow 44.2+24.2 = 68.4cm, so the lower total,
			// Yellow's, carries the sign in its colour.
			Assert.Equal("label \"86.3cm\"", phone.Lines[Index(phone, "label")]);
			Assert.Equal("label \"\U0001F600 68.4cm\" [Yellow]", phone.Lines[Index(phone, "label") + 1]);
		}

		[Fact]
		public void OutStoresTheOutDistance()
		{
			var phone = Phone.OnSheets();
			phone.Tap("Out");
			Assert.Equal("label \"199.6cm\"", Entry(phone));
			phone.Tap("OK");
			Assert.Equal("button \"199.6cm\" [Red]", Stone(phone, RedCW));

			// A reading beyond the house is out too.
			Select(phone, RedCCW);
			phone.Keys("2", "0", "0", "0", "OK");
			// A reading of 200.0cm lies past the out distance, so after an alert it is set to
			// 199.6.
			Assert.Contains("!! Value set to 199.6", phone.Render());
			phone.Answer("1");
			Assert.Equal("button \"199.6cm\" [Red]", Stone(phone, RedCCW));
		}

		[Fact]
		public void DeleteDropsADigitAndClearEmptiesTheEntryThenTheSheet()
		{
			var phone = Phone.OnSheets();
			phone.Keys("1", "2", "3", "<-X");
			// Delete drops the last digit, and the entry label shows the remaining 12 in mm.
			Assert.Equal("label \" 12mm\"", Entry(phone));
			phone.Keys("Clear");
			Assert.Equal("label \" \"", Entry(phone));

			phone.Keys("1", "2", "3", "OK");
			Select(phone, RedCCW);
			// With the entry empty, Clear asks to clear the sheet's values; No keeps RedCW's value
			// and Yes empties it.
			phone.Tap("Clear");
			Assert.Contains("!! Confirm clearing values", phone.Render());
			phone.Answer("No");
			Assert.StartsWith("button \"26.5cm\"", Stone(phone, RedCW));
			phone.Tap("Clear").Answer("Yes");
			Assert.Equal("button \"\" [Red]", Stone(phone, RedCW));
		}

		[Fact]
		public void ImperialUnitsTakeAndShowInches()
		{
			var phone = Phone.OnSheets();
			phone.Tap("Settings").Set("switch", "off");
			Assert.Contains("label \"       Imperial: Enter distance in inches and use the '.' to add hundredths of an inch (e.g. 26.87'')\"", phone.Lines);
			Assert.Contains("label \"     Radius of the stone: 5.59''\"", phone.Lines);
			phone.Back();
			Assert.Contains("label \"inch\"", phone.Lines);
			// In imperial units, 10 inches plus the 5.59'' radius show as 15.59''.
			phone.Keys("1", "0", "OK");
			Assert.Equal("button \"15.59''\" [Red]", Stone(phone, RedCW));

			// A fraction of an inch without the whole inch.
			Select(phone, RedCCW);
			phone.Keys(".", "5", "OK");
			Assert.Equal("button \"6.10''\" [Red]", Stone(phone, RedCCW));
		}
	}
}
