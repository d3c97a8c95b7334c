using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CurlDistance.Host;
using Xamarin.Forms;
using Xunit;

// The app keeps its state in static fields, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CurlDistance.Tests
{
	/// <summary>
	/// One start of the app in the host, as a user starts it, with the host's screen as finger.
	/// </summary>
	public class Phone
	{
		// The app's static fields as a new process has them, taken before any start.
		static readonly Dictionary<FieldInfo, object> s_Initial = typeof(GlobalVariables)
			.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => !f.IsLiteral)
			.ToDictionary(f => f, f => f.GetValue(null) is Array array ? array.Clone() : f.GetValue(null));

		public App App { get; }
		public Screen Screen { get; }
		public string DeviceDir { get; }

		Phone(string deviceDir)
		{
			DeviceDir = deviceDir;
			Environment.SetEnvironmentVariable("CURLDISTANCE_DEVICE_DIR", deviceDir);
			Reset();
			var loop = CurlDistance.Host.Phone.Init();
			App = new App();
			Screen = new Screen(loop);
			App.SendStart();
			Screen.Settle();
		}

		/// <summary>
		/// As in a new process: the static fields start over and no service instance is kept.
		/// </summary>
		public static void Reset()
		{
			foreach (var field in s_Initial)
				field.Key.SetValue(null, field.Value is Array array ? array.Clone() : field.Value);
			var cache = typeof(DependencyService).GetField("DependencyImplementations", BindingFlags.NonPublic | BindingFlags.Static);
			((System.Collections.IDictionary)cache.GetValue(null)).Clear();
		}

		/// <summary>
		/// A first start on a new phone.
		/// </summary>
		public static Phone New() => new Phone(Path.Combine(Path.GetTempPath(), "curldistance-test-" + Guid.NewGuid().ToString("N")));

		/// <summary>
		/// A new phone past the Welcome page, on the sheets.
		/// </summary>
		public static Phone OnSheets()
		{
			var phone = New();
			phone.Tap("Start using Curl Distance");
			return phone;
		}

		/// <summary>
		/// Sends the app to sleep, as "quit" does, and starts it again on the same phone.
		/// </summary>
		public Phone Restart()
		{
			App.SendSleep();
			Screen.Settle();
			return new Phone(DeviceDir);
		}

		public Page Page => Screen.Page;

		public string Title => Screen.Page.Title;

		/// <summary>
		/// The lines of the screen, as the host prints them.
		/// </summary>
		public string[] Lines => Screen.Controls.Select(c => c.Text.Trim()).ToArray();

		int Find(string text, int nth = 0)
		{
			var found = Screen.Controls.Select((c, i) => (c.Text.Trim(), i))
				.Where(c => c.Item1 == "button \"" + text + "\"" || c.Item1.StartsWith("button \"" + text + "\" ") || c.Item1 == "menu: " + text || c.Item1 == "toolbar: " + text
					|| c.Item1.StartsWith("tab: " + text) || c.Item1.StartsWith(text)).Select(c => c.i).ToList();
			Assert.True(found.Count > nth, "no control " + text + " on " + Title + ":\n" + string.Join("\n", Lines));
			return found[nth] + 1;
		}

		/// <summary>
		/// Taps the nth control that shows the text (a button's, menu item's, tab's or toolbar
		/// item's text, or the start of its line).
		/// </summary>
		public Phone Tap(string text, int nth = 0) => Do(Find(text, nth).ToString());

		/// <summary>
		/// Taps each key in turn, e.g. Keys("1", "2", "3", "OK").
		/// </summary>
		public Phone Keys(params string[] keys)
		{
			foreach (string key in keys)
				Tap(key);
			return this;
		}

		public Phone Set(string text, string value, int nth = 0) => Do(Find(text, nth) + " " + value);

		/// <summary>
		/// Answers the alert or prompt that is waiting, as the next typed line does.
		/// </summary>
		public Phone Answer(string line)
		{
			Assert.NotNull(Screen.Dialog);
			return Do(line);
		}

		public Phone Back() => Do("back");

		Phone Do(string line)
		{
			Assert.Null(Screen.Execute(line));
			Screen.Settle();
			return this;
		}

		public string Render() => Screen.Render();
	}
}
