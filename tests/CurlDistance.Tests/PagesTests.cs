/*
 * Drives the whole app through the Phone test helper with taps, typed values, key presses and
 * dialog answers on the shell's pages. The tests then check the shown lines, the page title and
 * type, the files in the device folder and the console output. Output captures the lines the app
 * prints, such as share and browser lines. Rows keeps only the list rows of the overview.
 */
using System;
using System.IO;
using System.Linq;
using CurlDistance.Views;
using Xunit;

namespace CurlDistance.Tests
{
	/// <summary>
	/// Welcome, settings, overview, export, help, about and keeping everything, through the shell.
	/// </summary>
	public class PagesTests
	{
		static string Output(Action action)
		{
			var output = new StringWriter();
			var console = Console.Out;
			Console.SetOut(output);
			try
			{
				action();
			}
			finally
			{
				// Console.Out is restored in finally, so a failing action doesn't leave later
				// tests writing into this StringWriter.
				Console.SetOut(console);
			}
			return output.ToString();
		}

		static string[] Rows(Phone phone) => phone.Lines.Where(l => l.StartsWith("row: ")).ToArray();

		[Fact]
		public void WelcomeShowsTheVersionAndItsLogoOpensTheSheetsOrAbout()
		{
			var phone = Phone.New();
			Assert.Contains("label \"Curl Distance 2.2.3\"", phone.Lines);
			// A swipe on the logo opens About, while a tap opens the first sheet.
			phone.Set("image", "swipe");
			Assert.IsType<AboutPage>(phone.Page);

			phone = Phone.New().Tap("image");
			Assert.Equal("Sheet A", phone.Title);
		}

		[Fact]
		public void AutoOKStoresTheValueWhenAnotherStoneIsSelected()
		{
			var phone = Phone.OnSheets();
			phone.Tap("Settings").Set("switch", "on", 1).Back();
			// With auto-OK on, selecting another stone stores the typed 123 without pressing OK.
			// As in CuLSDTests, a reading r comes back as r + 142, so 123 gives 265, shown as
			// 26.5cm.
			phone.Keys("1", "2", "3").Tap("CCW");
			Assert.Contains("button \"26.5cm\"", phone.Lines);
		}

		[Fact]
		public void RememberedStoneIsSelectedOnTheNextSheet()
		{
			var phone = Phone.OnSheets();
			phone.Tap("Settings").Set("switch", "on", 2).Back();
			phone.Tap("CCW", 1).Tap("tab: B");
			Assert.Equal("Sheet B", phone.Title);
			Assert.Equal("button \"\" [Yellow]", phone.Lines.Last(l => l.StartsWith("button \"\"")));
		}

		[Fact]
		public void OverviewListsTheSheetsWithTheWinnerColouredAndReturnsToTheTappedSheet()
		{
			var phone = Phone.OnSheets();
			// Red gets 100 on each side, 242 + 242 = 484 (48.4cm), and yellow gets 200 on each
			// side, 342 + 342 = 684 (68.4cm). Red's row therefore carries the smiley and the red
			// colour.
			phone.Keys("1", "0", "0", "OK").Tap("CCW").Keys("1", "0", "0", "OK");
			phone.Tap("CW", 1).Keys("2", "0", "0", "OK").Tap("CCW", 1).Keys("2", "0", "0", "OK");
			phone.Tap("Overview");
			Assert.Equal("Overview", phone.Title);
			var rows = Rows(phone);
			// Six rows, one for each of sheets A to F.
			Assert.Equal(6, rows.Length);
			Assert.Equal("row: label \"A\" | colour Red | label \"\U0001F600 48.4cm\" [Red] | colour White | label \"68.4cm\" [White]", rows[0]);
			Assert.Equal("row: label \"B\" | colour White | label \"\" [White] | colour White | label \"\" [White]", rows[1]);

			phone.Tap("row: label \"C\"");
			Assert.Equal("Sheet C", phone.Title);
			Assert.Contains("tab: C (selected)", phone.Lines);

			phone.Tap("toolbar: Overview");
			Assert.Equal("Overview", phone.Title);
		}

		[Fact]
		public void ExportWritesTheCsvToTheCacheAndSharesIt()
		{
			var phone = Phone.OnSheets();
			phone.Keys("1", "0", "0", "OK").Tap("CCW").Keys("1", "0", "0", "OK");
			phone.Tap("Overview").Tap("Export");
			Assert.Contains("!! Data Export", phone.Render());
			string shared = Output(() => phone.Answer("OK"));
			string file = Directory.GetFiles(Path.Combine(phone.DeviceDir, "cache"), "*.csv").Single();
			Assert.Contains("[share] Curl Distance Data", shared);
			Assert.Contains(file, shared);
			var lines = File.ReadAllLines(file);
			// Twelve lines for the six sheets, two each. The first holds sheet A's values and the
			// total 48.4; the second has the same columns with no values.
			Assert.Equal(12, lines.Length);
			Assert.Equal("\"A\";\"CW\";\"24.2\";\"CCW\";\"24.2\";\"48.4\";\"\"", lines[0]);
			Assert.Equal("\"\";\"CW\";\"\";\"CCW\";\"\";\"\";\"\"", lines[1]);
		}

		[Fact]
		public void OverviewClearEmptiesEverySheet()
		{
			var phone = Phone.OnSheets();
			phone.Keys("1", "0", "0", "OK").Tap("tab: B").Keys("1", "0", "0", "OK");
			phone.Tap("Overview").Tap("Clear").Answer("Yes");
			Assert.All(Rows(phone), row => Assert.EndsWith("| colour White | label \"\" [White] | colour White | label \"\" [White]", row));
			phone.Back();
			Assert.Equal("Sheet B", phone.Title);
			Assert.DoesNotContain("button \"24.2cm\" [Red]", phone.Lines);
		}

		[Fact]
		public void SettingsChangeTheSheetsRadiusAndCorrection()
		{
			var phone = Phone.OnSheets();
			phone.Tap("Settings");
			Assert.Contains("picker \"14.2cm\"", string.Join("\n", phone.Lines));
			// A slider value of 0.8 gives eight sheets. Leaving the settings then raises an alert,
			// and once it is answered, tab H, the eighth letter, appears.
			phone.Set("slider", "0.8");
			Assert.Contains("label \"     Number of sheets: 8\"", phone.Lines);
			phone.Back();
			Assert.Contains("!! Curl Distance: Full functionality", phone.Render());
			phone.Answer("1");
			Assert.Contains("tab: H", phone.Lines);

			// The technical settings are locked until their switch is on.
			phone.Tap("Settings");
			Assert.Contains("(off)", phone.Lines.First(l => l.StartsWith("picker")));
			phone.Set("switch", "on", 3).Set("picker", "13.0cm").Set("picker", "cm: 1", 1).Back();
			phone.Keys("1", "2", "3", "OK");
			Assert.Contains("button \"24.3cm\" [Red]", phone.Lines);

			phone.Tap("Settings").Set("switch", "on", 3).Tap("switch", 4).Back();
			phone.Tap("Settings").Back();
			phone.Tap("CCW").Keys("1", "2", "3", "OK");
			Assert.Contains("button \"11.3cm\" [Red]", phone.Lines);

			phone.Tap("Settings").Set("slider", "0.4").Back();
			Assert.Contains("!! Curl Distance: Full functionality", phone.Render());
		}

		[Fact]
		public void HelpAndAboutOpenFromTheMenu()
		{
			var phone = Phone.OnSheets();
			phone.Tap("Help");
			Assert.Equal("Help Curl Distance", phone.Title);
			phone.Tap("About");
			Assert.Contains("label \"Curl Distance 2.2.3\"", phone.Lines);
			// Browser.OpenAsync prints the address instead of opening it, and the test captures
			// that line.
			string opened = Output(() => phone.Tap("WCF Website"));
			Assert.Contains("[browser] opens https://www.sportsfederation.example/competitions/curldistance/", opened);
		}

		[Fact]
		public void ValuesSettingsAndCustomizationSurviveARestart()
		{
			var phone = Phone.OnSheets();
			phone.Keys("1", "2", "3", "OK");
			phone.Tap("Settings").Set("switch", "on", 2).Back();
			phone.Tap("Overview").Tap("Customize").Tap("row: label \"A\"");
			phone.Set("entry", "Nord").Tap("button \"\" [Blue]").Tap("Save").Back();

			// After Restart, the test expects the reading (26.5cm), the remembered-stone switch
			// and sheet A's new letter Nord and blue colour to be back.
			phone = phone.Restart();
			Assert.Contains("tab: Nord (selected)", phone.Lines);
			Assert.Contains("button \"26.5cm\" [Blue]", phone.Lines);
			Assert.Contains("button \"CW\" [Blue]", phone.Lines);
			Assert.True(GlobalVariables.gbRememberCurrent);
		}
	}
}
