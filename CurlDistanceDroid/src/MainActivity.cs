/*
 * Android entry activity for the shared App. OnCreate initialises Xamarin.Essentials, then
 * Xamarin.Forms, with this activity and its saved state, and then loads the App. Permission
 * results are passed on to Essentials. The activity handles the configuration changes listed in
 * its attribute itself instead of being recreated.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;

namespace CurlDistance.Droid
{
	[Activity(Label = "Curl Distance", Theme = "@style/MainTheme", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
	public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			Xamarin.Essentials.Platform.Init(this, savedInstanceState);
			global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
			// Forms.Init has to run before new App(), because the App builds Forms pages.
			LoadApplication(new App());
		}

		/// <summary>
		/// The storage permissions that the app asks for through Xamarin.Essentials come back here.
		/// </summary>
		public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
		{
			// Essentials only finishes its pending permission request once it receives the result
			// here.
			Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
			base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
		}
	}
}
