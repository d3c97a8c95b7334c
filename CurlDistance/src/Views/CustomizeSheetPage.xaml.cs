/*
 * Tapping a button copies its background colour into the bound view model's red or yellow colour,
 * then recomputes text colour; leaving the page broadcasts "updateSheet".
 */
using CurlDistance.Models;
using CurlDistance.ViewModels;
using System;
using Xamarin.Forms;

namespace CurlDistance.Views
{
    public partial class CustomizeSheetPage : ContentPage
    {
        public Sheet Item { get; set; }
        public CustomizeSheetViewModel theModel;
        public CustomizeSheetPage()
        {
            InitializeComponent();
            // Keeping theModel as the BindingContext instance lets handler changes reach the
            // bindings.
            BindingContext = theModel = new CustomizeSheetViewModel();
        }

        private void RButton_Clicked(object sender, EventArgs e)
        {
            // The cast throws if sender isn't a Button.
            theModel.RedColour = ((Button)sender).BackgroundColor;
            theModel.SetTextColor();
        }

        private void YButton_Clicked(object sender, EventArgs e)
        {
            theModel.YellowColour = ((Button)sender).BackgroundColor;
            theModel.SetTextColor();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Subscribers must register for this page type with an int argument to receive it.
            MessagingCenter.Send(this, "updateSheet", 1);
        }
    }
}
