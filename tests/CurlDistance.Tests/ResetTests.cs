/*
 * Drives the Preferences and Reset page by tapping through Phone and checks the rendered lines,
 * GlobalVariables and Xamarin.Essentials Preferences. Some tests write GlobalVariables fields
 * between taps so that a button's effect shows as a return to known values. This works because
 * each Phone start restores the static fields.
 */
using System;
using System.IO;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace CurlDistance.Tests
{
	/// <summary>
	/// The Preferences and Reset page (J16) and clearing all values from it (J13).
	/// </summary>
	public class ResetTests
	{
		static Phone Preferences() => Phone.OnSheets().Tap("Preferences and Reset");

		/// <summary>
		/// Taps the button and answers the file picker with the path, as the next console line.
		/// </summary>
		static Phone Pick(Phone phone, string button, string path)
		{
			// The host's file picker reads its answer from Console.In, so the path is queued as
			// one line. The old reader is put back in finally, so a failing tap does not leave
			// later tests reading the path.
			var console = Console.In;
			Console.SetIn(new StringReader(path + "\n"));
			try
			{
				return phone.Tap(button);
			}
			finally
			{
				Console.SetIn(console);
			}
		}

		[Fact]
		public void StoredConfigurationLoadsBackIntoANewShell()
		{
			var phone = Preferences();
			Assert.Equal("Preferences and Reset", phone.Title);
			phone.Tap("Store configuration");
			Assert.Contains("?? Save Config", phone.Render());
			phone.Answer("club").Answer("No");
			// The file lands in this phone's own temporary device directory, so no two tests share
			// it.
			string file = Path.Combine(phone.DeviceDir, "files", "club.cfg");
			Assert.Equal(38, File.ReadAllLines(file).Length);

			// Radius, letter and colour are moved off their defaults, so the checks below pass
			// only if loading writes 142, "B" and Red back.
			GlobalVariables.gsStoneRadius = 130;
			GlobalVariables.aSheetLetter[1] = "Z";
			GlobalVariables.aSheetColors[1, 0] = Color.Blue;
			var shell = phone.App.MainPage;
			Pick(phone, "Load configuration", file);
			Assert.Equal(142, GlobalVariables.gsStoneRadius);
			Assert.Equal("B", GlobalVariables.aSheetLetter[1]);
			Assert.Equal(Color.Red, GlobalVariables.aSheetColors[1, 0]);
			// Loading builds a new shell, so the tabs show the loaded letters.
			Assert.NotSame(shell, phone.App.MainPage);
			Assert.Contains("tab: B", phone.Lines);

			// A file that is too short to be a stored configuration brings up the format error
			// alert.
			File.WriteAllText(file, "False\n142\n");
			phone.Tap("Preferences and Reset");
			Pick(phone, "Load configuration", file);
			Assert.Contains("!! Configuration file format: Unexpected file format", phone.Render());
		}

		[Fact]
		public void ResetsRestoreTheDefaultSettingsAndCustomization()
		{
			// The Settings switch turns on imperial units, and the writes below add more changes;
			// Reset settings must undo the units and numbers, while Reset customization undoes the
			// letter and colour.
			var phone = Phone.OnSheets().Tap("Settings").Set("switch", "off").Tap("Preferences and Reset");
			GlobalVariables.gsStoneRadius = 0;
			GlobalVariables.gsNumberOfSheets = 8;
			GlobalVariables.aSheetLetter[0] = "Nord";
			GlobalVariables.aSheetColors[0, 1] = Color.Blue;
			phone.Tap("Reset settings").Answer("Yes");
			Assert.Equal(142, GlobalVariables.gsStoneRadius);
			Assert.Equal(6, GlobalVariables.gsNumberOfSheets);
			Assert.Contains("label \"cm\"", phone.Lines);

			phone.Tap("Preferences and Reset").Tap("Reset customization").Answer("Yes");
			Assert.Equal("A", GlobalVariables.aSheetLetter[0]);
			Assert.Equal(Color.Yellow, GlobalVariables.aSheetColors[0, 1]);
			Assert.Contains("tab: A (selected)", phone.Lines);
		}

		[Fact]
		public void SavedValuesLoadBackOnFirstUseOnly()
		{
			var phone = Preferences();
			Assert.DoesNotContain("button \"Load saved values\"", phone.Lines);
			phone.Back().Keys("1", "0", "0", "OK");
			// Neither reset removes what was saved, so Load saved values, absent on a first start,
			// appears and brings the 10.0cm reading back as 24.2cm with the radius.
			phone.Tap("Preferences and Reset").Tap("Reset values for all sheets").Answer("Yes").Tap("Reset settings").Answer("Yes");
			phone.Tap("Preferences and Reset").Tap("Load saved values").Answer("Yes").Back();
			Assert.Contains("button \"24.2cm\" [Red]", phone.Lines);
		}

		[Fact]
		public void ThemeSwitchesSetAndStoreTheTheme()
		{
			var phone = Preferences();
			Assert.Equal(OSAppTheme.Dark, Application.Current.UserAppTheme);
			// A new phone starts dark; turning the second switch off asks about the theme change,
			// then sets and stores Light.
			phone.Set("switch", "off", 1);
			Assert.Contains("!! Change Theme", phone.Render());
			phone.Answer("1");
			Assert.Equal(OSAppTheme.Light, Application.Current.UserAppTheme);
			Assert.Equal("Light", Xamarin.Essentials.Preferences.Get("UserAppTheme", ""));

			phone.Set("switch", "on", 1).Answer("1");

			// The device theme: the dark switch mirrors the host's light system and stores nothing.
			phone.Set("switch", "on", 0);
			Assert.Null(phone.Screen.Dialog);
			Assert.Equal(OSAppTheme.Unspecified, Application.Current.UserAppTheme);
			Assert.Equal("Unspecified", Xamarin.Essentials.Preferences.Get("UserAppTheme", ""));
			Assert.Contains("switch off (off)", phone.Lines);

			// A switch of the system's theme is followed, and so is the device theme at the next start.
			CurlDistance.Host.Phone.SwitchSystemTheme(OSAppTheme.Dark);
			// Settle lets the app handle the system's theme change before the check.
			phone.Screen.Settle();
			Assert.Equal(OSAppTheme.Unspecified, Application.Current.UserAppTheme);
			phone.Restart();
			Assert.Equal(OSAppTheme.Unspecified, Application.Current.UserAppTheme);
		}

		[Fact]
		public void ChosenSymbolMarksTheWinningTeam()
		{
			var phone = Preferences();
			phone.Set("picker", "7").Back();
			// Picker entry 7 stores the code point of the sign that the team total shows below.
			Assert.Equal("1F3C6", Xamarin.Essentials.Preferences.Get("LSFESign", ""));
			phone.Keys("1", "0", "0", "OK").Tap("CCW").Keys("1", "0", "0", "OK");
			phone.Tap("CW", 1).Keys("2", "0", "0", "OK").Tap("CCW", 1).Keys("2", "0", "0", "OK");
			// Red's 24.2+24.2 = 48.4cm is below Yellow's 34.2+34.2 = 68.4cm, so Red's total
			// carries the chosen sign.
			Assert.Contains("label \"\U0001F3C6 48.4cm\" [Red]", phone.Lines);
		}

		[Fact]
		public void ClearEmptiesEverySheet()
		{
			var phone = Phone.OnSheets();
			phone.Keys("1", "0", "0", "OK").Tap("tab: B").Keys("1", "0", "0", "OK");
			phone.Tap("Preferences and Reset").Tap("Reset values for all sheets").Answer("Yes").Back();
			Assert.DoesNotContain(phone.Lines, l => l.Contains("24.2cm"));
			// The value -1 marks an empty entry, and entries made on tabs A and B sit under first
			// indices 0 and 1.
			Assert.Equal(-1, GlobalVariables.aLSDValue[0, 0, 0, 0]);
			Assert.Equal(-1, GlobalVariables.aLSDValue[1, 0, 0, 0]);
		}
	}
}
