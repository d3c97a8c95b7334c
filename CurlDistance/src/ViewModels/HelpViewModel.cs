/*
 * Sets the title for the help page.
 */
using CurlDistance.Models;
using System.Runtime.CompilerServices;

namespace CurlDistance.ViewModels
{
    public class HelpViewModel : BaseViewModel
    {
        public HelpViewModel()
        {
            Title = "Help Curl Distance";
        }
    }
}
