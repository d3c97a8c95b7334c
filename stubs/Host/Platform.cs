// Stand-in for the Android phone's part of Xamarin.Forms (what Forms.Init and the Android
// platform provide): a main thread with its message queue, timers, named sizes, the system
// resources and the store behind Application.Properties. Nothing is drawn.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CurlDistance.Host
{
	/// <summary>
	/// The main thread: work posted to it waits in a queue until Pump runs it.
	/// </summary>
	public class MainLoop : SynchronizationContext
	{
		readonly BlockingCollection<(SendOrPostCallback, object)> m_Queue = new BlockingCollection<(SendOrPostCallback, object)>();

		public Thread Thread { get; } = Thread.CurrentThread;

		public override void Post(SendOrPostCallback d, object state) => m_Queue.Add((d, state));

		public override void Send(SendOrPostCallback d, object state)
		{
			if (Thread.CurrentThread == Thread)
				d(state);
			else
				Post(d, state);
		}

		/// <summary>
		/// Runs the queued work until nothing more arrives for a short while.
		/// </summary>
		public void Pump()
		{
			while (m_Queue.TryTake(out var work, 30))
				work.Item1(work.Item2);
		}
	}

	class PlatformServices : IPlatformServices
	{
		readonly MainLoop m_Loop;

		public PlatformServices(MainLoop loop)
		{
			m_Loop = loop;
		}

		public bool IsInvokeRequired => Thread.CurrentThread != m_Loop.Thread;

		public OSAppTheme RequestedTheme => Phone.SystemTheme;

		public string RuntimePlatform => Device.Android;

		public void BeginInvokeOnMainThread(Action action) => m_Loop.Post(_ => action(), null);

		public Ticker CreateTicker() => new InstantTicker();

		public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

		public string GetHash(string input) => GetMD5Hash(input);

		public string GetMD5Hash(string input)
		{
			using (var md5 = MD5.Create())
				return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
		}

		/// <summary>
		/// The sizes Android uses for the named font sizes.
		/// </summary>
		public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
		{
			switch (size)
			{
				case NamedSize.Micro: return 10;
				case NamedSize.Medium: return 17;
				case NamedSize.Large: return 22;
				case NamedSize.Body: return 16;
				case NamedSize.Caption: return 12;
				case NamedSize.Header: return 96;
				case NamedSize.Subtitle: return 16;
				case NamedSize.Title: return 24;
				default: return 14;
			}
		}

		public Color GetNamedColor(string name) => Color.Default;

		public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException("No network on the host");

		public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage on the host");

		public void OpenUriAction(Uri uri) => Console.WriteLine("[browser] opens " + uri);

		public void QuitApplication() => Console.WriteLine("[app closed]");

		public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));

		public void StartTimer(TimeSpan interval, Func<bool> callback)
		{
			Timer timer = null;
			timer = new Timer(_ => m_Loop.Post(__ =>
			{
				if (!callback())
					timer.Dispose();
			}, null), null, interval, interval);
		}
	}

	/// <summary>
	/// Nothing is drawn, so an animation runs to its end at once.
	/// </summary>
	class InstantTicker : Ticker
	{
		bool m_Enabled;

		protected override void EnableTimer()
		{
			m_Enabled = true;
			while (m_Enabled)
				SendSignals(16);
		}

		protected override void DisableTimer() => m_Enabled = false;
	}

	class PhoneInfo : DeviceInfo
	{
		public override Size PixelScreenSize => new Size(1080, 1920);

		public override Size ScaledScreenSize => new Size(411, 731);

		public override double ScalingFactor => 2.625;
	}

	class SystemResources : ISystemResourcesProvider
	{
		public IResourceDictionary GetSystemResources() => new ResourceDictionary();
	}

	/// <summary>
	/// Keeps Application.Properties in properties.txt beside the preferences, one "key TAB value"
	/// line each.
	/// </summary>
	class PropertiesStore : IDeserializer
	{
		static string StoreFile => Path.Combine(FileSystem.AppDataDirectory, "properties.txt");

		public Task<IDictionary<string, object>> DeserializePropertiesAsync()
		{
			IDictionary<string, object> properties = new Dictionary<string, object>();
			if (File.Exists(StoreFile))
				foreach (string[] pair in File.ReadAllLines(StoreFile).Select(line => line.Split('\t')).Where(pair => pair.Length == 2))
					properties[pair[0]] = pair[1];
			return Task.FromResult(properties);
		}

		public Task SerializePropertiesAsync(IDictionary<string, object> properties)
		{
			File.WriteAllLines(StoreFile, properties.Select(pair => pair.Key + "\t" + pair.Value));
			return Task.CompletedTask;
		}
	}

	/// <summary>
	/// What MainActivity does on the phone: sets up Xamarin.Forms, then loads the shared App.
	/// </summary>
	public static class Phone
	{
		/// <summary>
		/// The phone's own light or dark mode; each start begins light.
		/// </summary>
		public static OSAppTheme SystemTheme { get; private set; }

		/// <summary>
		/// The user switches the phone's mode, and Android tells the app as the activity does.
		/// </summary>
		public static void SwitchSystemTheme(OSAppTheme theme)
		{
			SystemTheme = theme;
			Application.Current.TriggerThemeChanged(new AppThemeChangedEventArgs(theme));
		}

		public static MainLoop Init()
		{
			SystemTheme = OSAppTheme.Light;
			var loop = new MainLoop();
			SynchronizationContext.SetSynchronizationContext(loop);
			Device.PlatformServices = new PlatformServices(loop);
			Device.Info = new PhoneInfo();
			DependencyService.Register<ISystemResourcesProvider, SystemResources>();
			DependencyService.Register<IDeserializer, PropertiesStore>();
			return loop;
		}
	}
}
