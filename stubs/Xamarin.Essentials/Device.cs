// Stand-in for Xamarin.Essentials' device APIs (Xamarin.Essentials 1.8.1) on a machine without a
// phone. Files live under a folder that stands in for the app's storage on the phone: the
// environment variable CURLDISTANCE_DEVICE_DIR, else ~/.curldistance. What the phone would show
// (share sheet, browser, system settings, vibration) is printed as one line.
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
	public static class FileSystem
	{
		public static string AppDataDirectory => Folder("files");

		public static string CacheDirectory => Folder("cache");

		static string Folder(string name)
		{
			string root = Environment.GetEnvironmentVariable("CURLDISTANCE_DEVICE_DIR");
			if (string.IsNullOrEmpty(root))
				root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".curldistance");
			return Directory.CreateDirectory(Path.Combine(root, name)).FullName;
		}
	}

	public static class AppInfo
	{
		/// <summary>
		/// The version of the app that is running (the CurlDistance assembly), as three parts.
		/// </summary>
		public static string VersionString
		{
			get
			{
				var app = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "CurlDistance");
				return app?.GetName().Version.ToString(3) ?? "";
			}
		}

		public static void ShowSettingsUI() => Console.WriteLine("[system settings] the settings of Curl Distance are open");
	}

	public static class Browser
	{
		public static Task OpenAsync(string uri)
		{
			Console.WriteLine("[browser] opens " + uri);
			return Task.CompletedTask;
		}
	}

	public static class Vibration
	{
		public static void Vibrate() => Vibrate(TimeSpan.FromMilliseconds(500));

		public static void Vibrate(TimeSpan duration) => Console.WriteLine($"[vibration] {duration.TotalMilliseconds} ms");
	}

	public enum PermissionStatus
	{
		Unknown,
		Denied,
		Disabled,
		Granted,
		Restricted
	}

	/// <summary>
	/// The storage permissions are declared in the manifest; the folder above belongs to the user,
	/// so they are granted.
	/// </summary>
	public static class Permissions
	{
		public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
			=> Task.FromResult(PermissionStatus.Granted);

		public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
			=> Task.FromResult(PermissionStatus.Granted);

		public abstract class BasePermission
		{
		}

		public class StorageRead : BasePermission
		{
		}

		public class StorageWrite : BasePermission
		{
		}
	}
}
