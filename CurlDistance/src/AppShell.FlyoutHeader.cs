/*
 * Builds the Shell flyout header as a 200-high grid with a faded image and a theme-dependent
 * background. Colors are resolved from the shell's resources first, then the application's.
 */
using Xamarin.Forms;

namespace CurlDistance
{
	public partial class AppShell : Shell
	{
		private DataTemplate CreateHeaderTemplate()
		{
			// The factory runs on each instantiation, so every header gets a fresh grid.
			return new DataTemplate(() =>
			{
				Grid grid = new Grid
				{
					HeightRequest = 200.0
				};
				grid.SetOnAppTheme(VisualElement.BackgroundColorProperty,
					FindResource("HeaderBarBackgroundColorLight"),
					FindResource("HeaderBarBackgroundColorDark"));

				Image image = new Image
				{
					Aspect = Aspect.AspectFit,
					Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("CurlDistance.png"),
					Opacity = 0.8
				};
				grid.Children.Add(image);
				return grid;
			});
		}

		private object FindResource(string key)
		{
			if (Resources != null && Resources.TryGetValue(key, out object value))
			{
				return value;
			}
			// Reached when the shell lacks the key; a key missing here too makes the indexer
			// throw.
			return Application.Current.Resources[key];
		}
	}
}
