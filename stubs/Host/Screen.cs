// Stand-in for the phone's screen and the user's finger: lists what the current page shows as
// numbered lines of text and carries out a tap or a typed value on one of them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CurlDistance.Host
{
	public class Control
	{
		public string Text;
		public object Target;
		public object Item;
	}

	public class Screen
	{
		readonly MainLoop m_Loop;
		readonly Queue<object> m_Dialogs = new Queue<object>();
		Page m_Visible;

		public List<Control> Controls { get; } = new List<Control>();

		public Screen(MainLoop loop)
		{
			// Xamarin.Forms sends DisplayAlert and DisplayPromptAsync as these MessagingCenter
			// signals. On the phone the Android platform turns each one into a dialog; here they
			// are queued and answered from a typed line.
			m_Loop = loop;
			MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => Show(page, args));
			MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, args) => Show(page, args));
		}

		/// <summary>
		/// Only the pages of the running app reach the screen, not those of a shell it replaced.
		/// </summary>
		void Show(Page page, object dialog)
		{
			Element root = page;
			while (root.Parent != null && !(root.Parent is Application))
				root = root.Parent;
			if (root == Application.Current?.MainPage)
				m_Dialogs.Enqueue(dialog);
		}

		public Shell Shell => Application.Current?.MainPage as Shell;

		public Page Page => Shell?.CurrentPage ?? Application.Current?.MainPage;

		/// <summary>
		/// The alert or prompt waiting for an answer, if any.
		/// </summary>
		public object Dialog => m_Dialogs.Count > 0 ? m_Dialogs.Peek() : null;

		/// <summary>
		/// Runs the queued work, then shows the page that is on top as the renderer would:
		/// platform-enabled, with Appearing and Disappearing sent as it comes and goes.
		/// </summary>
		public void Settle()
		{
			for (int i = 0; i < 10; i++)
			{
				m_Loop.Pump();
				Page page = Page;
				if (Application.Current?.MainPage != null)
					Application.Current.MainPage.IsPlatformEnabled = true;
				if (page == m_Visible)
					break;
				m_Visible?.SendDisappearing();
				m_Visible = page;
				if (page != null)
				{
					page.IsPlatformEnabled = true;
					page.SendAppearing();
				}
			}
			Collect();
		}

		void Collect()
		{
			Controls.Clear();
			if (Shell != null)
			{
				foreach (var item in ((IShellController)Shell).GenerateFlyoutGrouping().SelectMany(group => group).OfType<BaseShellItem>())
					Controls.Add(new Control { Text = "menu: " + item.Title, Target = item });
				ShellSection section = Shell.CurrentItem?.CurrentItem;
				if (section != null && section.Stack.Count == 1 && section.Items.Count > 1)
					foreach (var content in section.Items)
						Controls.Add(new Control { Text = "tab: " + content.Title + (content == section.CurrentItem ? " (selected)" : ""), Target = content });
			}
			if (Page == null)
				return;
			foreach (var item in Page.ToolbarItems)
				Controls.Add(new Control { Text = "toolbar: " + item.Text, Target = item });
			Walk(Page, "");
		}

		void Walk(Element element, string indent)
		{
			if (element is VisualElement visual && !visual.IsVisible)
				return;
			switch (element)
			{
				case ContentPage page:
					Walk(page.Content, indent);
					break;
				case ScrollView scroll:
					Walk(scroll.Content, indent);
					break;
				case ContentView view:
					Walk(view.Content, indent);
					break;
				case Layout<View> layout:
					foreach (var child in layout.Children)
						Walk(child, indent);
					break;
				case TableView table:
					foreach (var section in table.Root)
					{
						Controls.Add(new Control { Text = "section: " + section.Title });
						foreach (var cell in section.OfType<ViewCell>())
							Walk(cell.View, "  ");
					}
					break;
				case CollectionView list:
					foreach (var item in list.ItemsSource ?? new object[0])
					{
						var row = (View)list.ItemTemplate.CreateContent();
						row.BindingContext = item;
						var cells = new List<string>();
						Describe(row, cells);
						Controls.Add(new Control { Text = indent + "row: " + string.Join(" | ", cells), Target = list, Item = item });
					}
					break;
				case View view when Describe(view) is string text:
					Controls.Add(new Control { Text = indent + text, Target = view });
					break;
			}
		}

		static void Describe(Element element, List<string> cells)
		{
			if (element is Layout<View> layout)
				foreach (var child in layout.Children)
					Describe(child, cells);
			else if (element is View view && view.IsVisible && Describe(view) is string text)
				cells.Add(text);
		}

		static string Describe(View view)
		{
			switch (view)
			{
				case Label label:
					return "label \"" + label.Text + "\"" + Colour(label);
				case Button button:
					return "button \"" + button.Text + "\"" + Colour(button) + (button.IsEnabled ? "" : " (off)");
				case Switch toggle:
					return "switch " + (toggle.IsToggled ? "on" : "off") + (toggle.IsEnabled ? "" : " (off)");
				case Slider slider:
					return $"slider {slider.Value:0.##} ({slider.Minimum:0.##} to {slider.Maximum:0.##})";
				case Picker picker:
					return "picker \"" + picker.SelectedItem + "\" of " + string.Join(", ", picker.Items.Select((text, i) => i + "=" + text)) + (picker.IsEnabled ? "" : " (off)");
				case Entry entry:
					return "entry \"" + entry.Text + "\"";
				case Image image:
					return "image " + image.Source + (image.GestureRecognizers.Count > 0 ? " (tap, or N swipe)" : "");
				case BoxView box:
					return "colour " + Name(box.Color);
				default:
					return null;
			}
		}

		/// <summary>
		/// A background colour of its own, left out where it is the theme's plain one.
		/// </summary>
		static string Colour(VisualElement view)
		{
			Color colour = view.BackgroundColor;
			if (colour == Color.Default || colour == Color.Transparent)
				return "";
			foreach (var key in new[] { "ButtonBackgroundColorLight", "ButtonBackgroundColorDark", "ButtonBackgroundDisabledColorLight", "ButtonBackgroundDisabledColorDark", "BackgroundColorLight", "BackgroundColorDark" })
				if (Application.Current.Resources.TryGetValue(key, out object plain) && colour == (Color)plain)
					return "";
			return " [" + Name(colour) + "]";
		}

		static string Name(Color colour)
		{
			var field = typeof(Color).GetFields(BindingFlags.Public | BindingFlags.Static)
				.FirstOrDefault(f => f.FieldType == typeof(Color) && (Color)f.GetValue(null) == colour && f.Name != "Accent");
			return field?.Name ?? colour.ToHex();
		}

		public string Render()
		{
			var lines = new List<string> { "== " + (Page?.Title ?? "") + " ==" };
			if (Shell?.CurrentItem?.CurrentItem is ShellSection section && section.Stack.Count > 1 && section.Items.Count > 1)
				lines.Add("(under this page: tabs " + string.Join(" ", section.Items.Select(c => c.Title)) + ")");
			lines.AddRange(Controls.Select((control, i) => control.Target == null ? control.Text : (i + 1) + " " + control.Text));
			switch (Dialog)
			{
				case AlertArguments alert:
					lines.Add("!! " + alert.Title + ": " + alert.Message);
					lines.Add(alert.Accept == null ? "   answer: 1 " + alert.Cancel : "   answer: 1 " + alert.Accept + " | 2 " + alert.Cancel);
					break;
				case PromptArguments prompt:
					lines.Add("?? " + prompt.Title + ": " + prompt.Message);
					lines.Add("   type the answer (empty line: \"" + prompt.InitialValue + "\", 'cancel': " + prompt.Cancel + ")");
					break;
			}
			return string.Join(Environment.NewLine, lines);
		}

		/// <summary>
		/// Carries out one typed line: the answer to a waiting alert or prompt, "back", "N" (tap)
		/// or "N VALUE" (set). Returns a message when the line could not be carried out.
		/// </summary>
		public string Execute(string line)
		{
			if (Dialog != null)
				return Answer(line.Trim());
			line = line.TrimStart();
			if (line.Trim() == "")
				return null;
			if (line.Trim() == "back")
			{
				if (!(Shell?.SendBackButtonPressed() ?? false))
					return "this is the first page";
				return null;
			}
			string[] parts = line.Split(new[] { ' ' }, 2);
			if (!int.TryParse(parts[0], out int number) || number < 1 || number > Controls.Count || Controls[number - 1].Target == null)
				return "no control " + parts[0];
			Control control = Controls[number - 1];
			return parts.Length == 1 || parts[1] == "" ? Tap(control) : Set(control, parts[1]);
		}

		string Answer(string line)
		{
			object dialog = m_Dialogs.Dequeue();
			if (dialog is AlertArguments alert)
				alert.SetResult(alert.Accept != null && (line == "1" || line == alert.Accept));
			else if (dialog is PromptArguments prompt)
				prompt.SetResult(line == "cancel" ? null : line == "" ? prompt.InitialValue : line);
			return null;
		}

		static string Tap(Control control)
		{
			switch (control.Target)
			{
				case ShellContent content:
					((ShellSection)content.Parent).CurrentItem = content;
					break;
				case BaseShellItem item:
					((IShellController)Application.Current.MainPage).OnFlyoutItemSelected(item);
					break;
				case ToolbarItem item:
					((IMenuItemController)item).Activate();
					break;
				case CollectionView list:
					list.SelectedItem = control.Item;
					break;
				case Button button:
					if (!button.IsEnabled)
						return "that button is off";
					button.SendClicked();
					break;
				case Switch toggle:
					if (!toggle.IsEnabled)
						return "that switch is off";
					toggle.IsToggled = !toggle.IsToggled;
					break;
				case View view when view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap:
					tap.SendTapped(view);
					break;
				default:
					return "nothing to tap there";
			}
			return null;
		}

		/// <summary>
		/// An entry takes the value as typed, spaces included; the others take it trimmed.
		/// </summary>
		static string Set(Control control, string typed)
		{
			string value = typed.Trim();
			switch (control.Target)
			{
				case Switch toggle when toggle.IsEnabled:
					toggle.IsToggled = value == "on" || value == "true" || value == "1";
					break;
				// A slider on the phone ignores the finger while it is disabled, but this sets the
				// value even when IsEnabled is false. Xamarin.Forms still clamps the value between
				// Minimum and Maximum.
				case Slider slider when double.TryParse(value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double number):
					slider.Value = number;
					break;
				case Picker picker when picker.IsEnabled:
					int index = picker.Items.IndexOf(value);
					if (index < 0 && !int.TryParse(value, out index))
						return "no such item";
					picker.SelectedIndex = index;
					break;
				case Entry entry:
					// As the phone's keyboard, it takes no more than the entry's MaxLength.
					entry.Text = typed.Length > entry.MaxLength ? typed.Substring(0, entry.MaxLength) : typed;
					break;
				case Image image when value == "swipe":
					// Each swipe recognizer receives a left swipe whatever its Direction, whereas
					// on the phone the direction comes from the finger's movement.
					foreach (var swipe in image.GestureRecognizers.OfType<SwipeGestureRecognizer>())
						swipe.SendSwiped(image, SwipeDirection.Left);
					break;
				default:
					return "that cannot be set to " + value;
			}
			return null;
		}
	}
}
