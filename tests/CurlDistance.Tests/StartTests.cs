/*
 * Starts a new phone and checks the Welcome page over an AppShell whose Sheets item has tabs A to
 * F and the menu entries. Then it restarts on the same device directory, where the app opens Sheet
 * A directly.
 */
using System.Linq;
using CurlDistance.Views;
using Xamarin.Forms;
using Xunit;

namespace CurlDistance.Tests
{
	public class StartTests
	{
		[Fact]
		public void FirstStartShowsWelcomeOverSixSheetTabsAndNextStartGoesToTheSheets()
		{
			var phone = Phone.New();
			Assert.IsType<WelcomePage>(phone.Page);
			var shell = Assert.IsType<AppShell>(phone.App.MainPage);
			var tabs = shell.CurrentItem.CurrentItem;
			Assert.Equal("Sheets", shell.CurrentItem.Route);
			Assert.Equal(new[] { "A", "B", "C", "D", "E", "F" }, tabs.Items.Select(c => c.Title));
			Assert.Contains("Overview, Settings, Preferences and Reset, Help, About", string.Join(", ", phone.Lines.Where(l => l.StartsWith("menu: ")).Select(l => l.Substring(6))));

			phone = phone.Restart();
			Assert.IsType<SheetPage>(phone.Page);
			Assert.Equal("Sheet A", phone.Title);
		}
	}
}
