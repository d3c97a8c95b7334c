/*
 * Code-behind for a Xamarin.Forms page whose content comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CurlDistance.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpPage : ContentPage
    {
        public HelpPage()
        {
            // Creates the controls declared in the XAML; they don't exist before this call.
            InitializeComponent();
        }
    }
}
