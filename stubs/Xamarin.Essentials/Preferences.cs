// Stand-in for Xamarin.Essentials.Preferences (see Device.cs): the values are kept in
// preferences.txt under FileSystem.AppDataDirectory, one "key<TAB>type<TAB>value" line each, so
// that they survive a restart as they do on the phone.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xamarin.Essentials
{
	/// <summary>
	/// The public Xamarin.Essentials Preferences also has double, float, long and DateTime
	/// overloads, sharedName variants and Clear. This class offers only string, bool and int
	/// values, ContainsKey and Remove.
	/// </summary>
	public static class Preferences
	{
		static string StoreFile => Path.Combine(FileSystem.AppDataDirectory, "preferences.txt");

		public static bool ContainsKey(string key) => Load().ContainsKey(key);

		public static void Remove(string key)
		{
			var values = Load();
			if (values.Remove(key))
				Save(values);
		}

		public static string Get(string key, string defaultValue) => Get<string>(key, defaultValue);

		public static bool Get(string key, bool defaultValue) => Get<bool>(key, defaultValue);

		public static int Get(string key, int defaultValue) => Get<int>(key, defaultValue);

		public static void Set(string key, string value) => Set<string>(key, value);

		public static void Set(string key, bool value) => Set<bool>(key, value);

		public static void Set(string key, int value) => Set<int>(key, value);

		static T Get<T>(string key, T defaultValue)
			=> Load().TryGetValue(key, out object value) && value is T stored ? stored : defaultValue;

		static void Set<T>(string key, T value)
		{
			var values = Load();
			// As on the phone, storing null removes the key.
			if (value == null)
				values.Remove(key);
			else
				values[key] = value;
			Save(values);
		}

		static Dictionary<string, object> Load()
		{
			var values = new Dictionary<string, object>();
			if (!File.Exists(StoreFile))
				return values;
			foreach (string line in File.ReadAllLines(StoreFile))
			{
				string[] parts = line.Split('\t');
				if (parts.Length != 3)
					continue;
				string text = Uri.UnescapeDataString(parts[2]);
				switch (parts[1])
				{
					case "int":
						values[parts[0]] = int.Parse(text);
						break;
					case "bool":
						values[parts[0]] = bool.Parse(text);
						break;
					default:
						values[parts[0]] = text;
						break;
				}
			}
			return values;
		}

		static void Save(Dictionary<string, object> values)
		{
			File.WriteAllLines(StoreFile, values.Select(pair =>
				pair.Key + "\t" + (pair.Value is int ? "int" : pair.Value is bool ? "bool" : "string") + "\t" + Uri.EscapeDataString(pair.Value.ToString())));
		}
	}
}
