/*
 * Loads stored settings into the page's switches, pickers and slider, and writes every change back
 * to both the shared GlobalVariables fields and Xamarin.Essentials Preferences. Stone radius and
 * measuring-point correction are held as whole millimetres, with the correction kept as a negative
 * number. The pickers map their indices to and from these values, and the Set…Text helpers format
 * them as centimetres or inches depending on the unit switch. Labels carry a five-space indent off
 * iOS, which the constructor trims on iOS. OnDisappearing writes all settings again and sends an
 * "updateSettings" message through MessagingCenter.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Xamarin.Essentials;

namespace CurlDistance.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
        /// <summary>
        /// Slider increment: the slider holds the sheet count divided by ten, so one step of 0.1 is
        /// one sheet.
        /// </summary>
        double m_StepValue = 0.1;

        /// <summary>
        /// The leading spaces indent the help label; on iOS the constructor trims them again.
        /// </summary>
        private static string m_MetricHelp = "       Metric: Enter distance either in mm or use the '.' to change to cm.";
        private static string m_ImperialHelp = "       Imperial: Enter distance in inches and use the '.' to add hundredths of an inch (e.g. 26.87'')";

        public SettingsPage()
        {
            InitializeComponent();
            Title = "Settings";

            // An exception in any of these steps abandons the rest of this block, but the label
            // setup after it still runs.
            try
            {
                SetRadiusValues();
                SetCorrectionValues();

                SetEnableSwitch(false);

                // Unit switch on means metric, and with no stored value metric is the default;
                // AutoOK defaults to off.
                if (Preferences.ContainsKey("UnitCM"))
                    m_UnitSwitch.IsToggled = Preferences.Get("UnitCM", true);
                else
                    m_UnitSwitch.IsToggled = true;

                if (Preferences.ContainsKey("AutoOK"))
                    m_AutoOKSwitch.IsToggled = Preferences.Get("AutoOK", true);
                else
                    m_AutoOKSwitch.IsToggled = false;

                // The slider works in tenths of the sheet count, e.g. 8 sheets gives 0.8; its
                // range of 0.35 to 1.04 is narrowed to 0.4–1.0 by the ValueChanged handler.
                m_SliderNoSheets.Value   = (GlobalVariables.gsNumberOfSheets / 10.0);
                m_SliderNoSheets.Minimum = 0.35;
                m_SliderNoSheets.Maximum = 1.04;
            }
            catch (Exception) { }

            m_lblUnit.Text = m_UnitSwitch.IsToggled ? m_MetricHelp : m_ImperialHelp;

            m_Remember.IsToggled = GlobalVariables.gbRememberCurrent;
            
            // Runs after the unit switch is set, since both texts choose cm or inches from it.
            SetRadiusText();
            SetCorrectionText();

            // triming is necessary, because otherwise iOS TableViews do not show text (problems storing the data)
            if (Device.RuntimePlatform == Device.iOS)
            {
                m_lblUnitSwitch.Text = m_lblUnitSwitch.Text.TrimStart();
                m_lblUnitSwitch.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
                
                m_lblAutoOKSwitch.Text = m_lblAutoOKSwitch.Text.TrimStart();
                m_lblAutoOKSwitch.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

                m_lblRemember.Text = m_lblRemember.Text.TrimStart();
                m_lblRemember.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

                m_lblEnableSwitch.Text = m_lblEnableSwitch.Text.TrimStart();
                m_lblEnableSwitch.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

                m_lblCorrection.Text = m_lblCorrection.Text.TrimStart();
                m_lblCorrection.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

                m_lblNoSheets.Text = m_lblNoSheets.Text.TrimStart();
                m_lblNoSheets.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

                m_lblRadius.Text = m_lblRadius.Text.TrimStart();
                m_lblRadius.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

                m_lblRadiusZero.Text = m_lblRadiusZero.Text.TrimStart();
                m_lblRadiusZero.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

                m_lblUnit.Text = m_lblUnit.Text.TrimStart();
                m_lblUnit.FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));
            }
        }

        /// <summary>
        /// Fills the radius picker with 17 entries from 13.0cm to 14.6cm, one per millimetre from
        /// 130 to 146, and selects the entry equal to gsStoneRadius; e.g. a radius of 142 is entry
        /// 12, shown as "14.2cm".
        /// </summary>
        private void SetRadiusValues()
        {
            string sValue;
            int iSelectedItem = -1;

            List<string> listRadius = new List<string>();
            
            // create radius values
            int iPos = 0;
            for (int i = 130; i < 147; ++i)
            {
                sValue = $"{(i / 10.0):F1}cm";
                listRadius.Add(sValue);

                // highlight the current value
                if (i == GlobalVariables.gsStoneRadius)
                    iSelectedItem = iPos;

                ++iPos;
            }

            // ItemsSource must be assigned before SelectedIndex, which indexes that list. A radius
            // outside the list (0) leaves the picker without a selection, so that it is kept.
            m_PickerRadius.ItemsSource  = listRadius;
            m_PickerRadius.SelectedIndex = iSelectedItem;
        }

        /// <summary>
        /// Splits the negative correction in millimetres into a centimetre picker (0–49) and a
        /// millimetre picker (0–9); e.g. -37 gives -(-37/10) = 3 and -(-37%10) = 7, because C#
        /// integer division and remainder truncate toward zero. A value that matches no entry
        /// leaves index 0.
        /// </summary>
        private void SetCorrectionValues()
        {
            string   sValue;
            int      iSelectedItem = 0;

            // set up CM values
            List<string> listCm = new List<string>();
            for (int i = 0; i < 50; ++i)
            {
                sValue = $"cm: {i}";
                listCm.Add(sValue);

                // highlight the current value
                if (i == (-(GlobalVariables.gsMeasureCorrection/10)))
                    iSelectedItem = i;
            }
            m_PickerCorrectionCM.ItemsSource  = listCm;
            m_PickerCorrectionCM.SelectedItem = listCm[iSelectedItem];

            // set up MM values
            List<string> listMm = new List<string>();
            // iSelectedItem carries over from the cm loop; no mm entry matches only for a positive
            // correction, and the cm index is then 0, so listMm is still indexed in range.
            for (int i = 0; i < 10; ++i)
            {
                sValue = $".{i}";
                listMm.Add(sValue);

                // highlight the current value
                if (i == (-(GlobalVariables.gsMeasureCorrection%10)))
                    iSelectedItem = i;
            }
            m_PickerCorrectionMM.ItemsSource  = listMm;
            m_PickerCorrectionMM.SelectedItem = listMm[iSelectedItem];
        }

        /// <summary>
        /// Turns the radius and correction controls on or off together with the enable switch;
        /// enabled controls get white text for the "Dark" theme and black otherwise, disabled ones
        /// turn gray. The constructor calls it with false, so the pickers start locked.
        /// </summary>
        public void SetEnableSwitch(bool doEnable = true)
        {
            m_EnableSwitch.IsToggled = doEnable;
            m_PickerRadius.IsEnabled = m_EnableSwitch.IsToggled;
            m_PickerCorrectionCM.IsEnabled = m_EnableSwitch.IsToggled;
            m_PickerCorrectionMM.IsEnabled = m_EnableSwitch.IsToggled;
            m_RadiusZero.IsEnabled = m_EnableSwitch.IsToggled;

            if (doEnable)
            {
                // gsCurrentTheme holds the theme as a string, so it is compared with the text of
                // OSAppTheme.Dark.
                m_lblRadiusZero.TextColor = (GlobalVariables.gsCurrentTheme == OSAppTheme.Dark.ToString()) ? Color.White : Color.Black;
                m_lblRadius.TextColor = (GlobalVariables.gsCurrentTheme == OSAppTheme.Dark.ToString()) ? Color.White : Color.Black;
                m_lblCorrection.TextColor = (GlobalVariables.gsCurrentTheme == OSAppTheme.Dark.ToString()) ? Color.White : Color.Black;

                m_PickerRadius.TextColor = (GlobalVariables.gsCurrentTheme == OSAppTheme.Dark.ToString()) ? Color.White : Color.Black;
                m_PickerCorrectionCM.TextColor = (GlobalVariables.gsCurrentTheme == OSAppTheme.Dark.ToString()) ? Color.White : Color.Black;
                m_PickerCorrectionMM.TextColor = (GlobalVariables.gsCurrentTheme == OSAppTheme.Dark.ToString()) ? Color.White : Color.Black;
            }
            else
            {
                m_lblRadiusZero.TextColor = Color.Gray;
                m_lblRadius.TextColor = Color.Gray;
                m_lblCorrection.TextColor = Color.Gray;
                
                m_PickerRadius.TitleColor = Color.Gray;
                m_PickerCorrectionCM.TitleColor = Color.Gray;
                m_PickerCorrectionMM.TitleColor = Color.Gray;
                m_PickerRadius.TextColor = Color.Gray;
                m_PickerCorrectionCM.TextColor = Color.Gray;
                m_PickerCorrectionMM.TextColor = Color.Gray;
            }
        }

        /// <summary>
        /// Reads m_EnableSwitch to lock or unlock the pickers, restyling them through
        /// SetEnableSwitch.
        /// </summary>
        async void OnAllowSliderChanges(object sender, ToggledEventArgs e)
        {
            m_PickerRadius.IsEnabled       = m_EnableSwitch.IsToggled;
            m_PickerCorrectionCM.IsEnabled = m_EnableSwitch.IsToggled;
            m_PickerCorrectionMM.IsEnabled = m_EnableSwitch.IsToggled;

            SetEnableSwitch(m_EnableSwitch.IsToggled);

            // Storing and saving happen only when the switch is turned on; turning it off just
            // locks the controls.
            if (m_EnableSwitch.IsToggled)
            {
                Preferences.Set("Radius", GlobalVariables.gsStoneRadius);
                Preferences.Set("Correction", GlobalVariables.gsMeasureCorrection);
                
                await Application.Current.SavePropertiesAsync();
            }
        }

        /// <summary>
        /// Maps the picker index back to millimetres: index 12 gives 130 + 12 = 142. An index of -1
        /// (no selection) leaves the radius unchanged but still refreshes the label.
        /// </summary>
        private void m_PickerRadius_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_PickerRadius.SelectedIndex >= 0)
            {
                GlobalVariables.gsStoneRadius = 130 + m_PickerRadius.SelectedIndex;

                Preferences.Set("Radius", GlobalVariables.gsStoneRadius);
            }
            SetRadiusText();
        }

        /// <summary>
        /// Rebuilds the negative correction from both pickers, e.g. cm 3 and mm 7 give -(30 + 7) =
        /// -37; nothing changes until both pickers have a selection.
        /// </summary>
        private void m_PickerCorrection_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_PickerCorrectionCM.SelectedIndex >= 0 && m_PickerCorrectionMM.SelectedIndex >= 0)
            {
                GlobalVariables.gsMeasureCorrection = -((m_PickerCorrectionCM.SelectedIndex * 10) + m_PickerCorrectionMM.SelectedIndex);

                Preferences.Set("Correction", GlobalVariables.gsMeasureCorrection);
            }
            SetCorrectionText();
        }

        /// <summary>
        /// Shows the millimetre radius as cm (divide by 10) or inches (divide by 25.4): 142 becomes
        /// "14.2cm" or "5.59''".
        /// </summary>
        private void SetRadiusText()
        {
            string sOffset = (Device.RuntimePlatform == Device.iOS) ? "" : "     ";

            if (m_UnitSwitch.IsToggled == true)
                m_lblRadius.Text = $"{sOffset}Radius of the stone: {(GlobalVariables.gsStoneRadius / 10.0):F1}cm";
            else
                m_lblRadius.Text = $"{sOffset}Radius of the stone: {(GlobalVariables.gsStoneRadius / 25.4):F2}''";
        }

        /// <summary>
        /// Same conversion for the correction, so -37 reads "-3.7cm" or "-1.46''".
        /// </summary>
        private void SetCorrectionText()
        {
            string sOffset = (Device.RuntimePlatform == Device.iOS) ? "" : "     ";

            if (m_UnitSwitch.IsToggled == true)
                m_lblCorrection.Text = $"{sOffset}Adjustment of Measuring Point (laser): {(GlobalVariables.gsMeasureCorrection / 10.0):F1}cm";
            else
                m_lblCorrection.Text = $"{sOffset}Adjustment of Measuring Point (laser): {(GlobalVariables.gsMeasureCorrection / 25.4):F2}''";
        }

        /// <summary>
        /// Persists the AutoOK switch state on every toggle.
        /// </summary>
        private void SetAutoOK(object sender, ToggledEventArgs e)
        {
            if (m_AutoOKSwitch.IsToggled == true)
                Preferences.Set("AutoOK", true);
            else
                Preferences.Set("AutoOK", false);
        }

        /// <summary>
        /// The toggle's own value is not read: a positive radius is set to 0 and the picker hidden,
        /// otherwise the radius is reset to 142 and the picker shown again.
        /// </summary>
        private void SetRadiusZero(object sender, ToggledEventArgs e)
        {
            if (GlobalVariables.gsStoneRadius > 0)
            {
                GlobalVariables.gsStoneRadius = 0;
                m_PickerRadius.IsVisible = false;
           } 
            else
            {
                GlobalVariables.gsStoneRadius = 142;
                m_PickerRadius.IsVisible = true;

                // 142 - 130 = 12, the picker index for 14.2cm; the bounds check covers a picker
                // list that was never filled.
                int pos = GlobalVariables.gsStoneRadius - 130;
                if (pos >= 0 && pos < m_PickerRadius.Items.Count)
                    m_PickerRadius.SelectedIndex = pos;
            }
            SetRadiusText();
        }

        /// <summary>
        /// Only the shared flag changes here; it reaches Preferences in OnDisappearing.
        /// </summary>
        void m_Remember_OnChanged(object sender, ToggledEventArgs e)
        {
            GlobalVariables.gbRememberCurrent = e.Value;
        }

        private void SetNumberOfSheetText()
        {
            string sOffset = (Device.RuntimePlatform == Device.iOS) ? "" : "     ";

            m_lblNoSheets.Text = $"{sOffset}Number of sheets: {GlobalVariables.gsNumberOfSheets}";
        }

        /// <summary>
        /// Clamps to 0.4–1.0, i.e. 4 to 10 sheets, and snaps the slider to the nearest 0.1 step;
        /// the sheet count is truncated from the clamped value, e.g. 0.72 snaps the slider to 0.7
        /// and gives (int)7.2 = 7 sheets.
        /// </summary>
        private void m_SliderNoSheets_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            double value = e.NewValue;

            // double check that the slider does not run off the rails
            if (value < 0.4)
                value = 0.4;
            if (value > 1.0)
                value = 1.0;

            // round the to nearest step
            var newStep = Math.Round(value / m_StepValue);

            m_SliderNoSheets.Value = newStep * m_StepValue;

            GlobalVariables.gsNumberOfSheets = (int)(value * 10.0);

            SetNumberOfSheetText();
        }

        /// <summary>
        /// The sheet count is stored when the slider loses focus, not on every value change;
        /// OnDisappearing stores it as well.
        /// </summary>
        private void m_SliderNoSheets_Unfocused(object sender, FocusEventArgs e)
        {
            Preferences.Set("NumberOfSheets", GlobalVariables.gsNumberOfSheets);
        }

        /// <summary>
        /// Switches the help text and the stored unit, then re-formats both measurement labels in
        /// the new unit.
        /// </summary>
        private void m_UnitSwitch_Toggled(object sender, ToggledEventArgs e)
        {
            if (m_UnitSwitch.IsToggled == true)
            {
                m_lblUnit.Text = m_MetricHelp;
                Preferences.Set("UnitCM", true);
            }
            else
            {
                m_lblUnit.Text = m_ImperialHelp;
                Preferences.Set("UnitCM", false);
            }

            SetRadiusText();
            SetCorrectionText();
        }

        /// <summary>
        /// Writes all shared settings to Preferences on leaving the page, including ones not edited
        /// here such as FirstUse, FirstLetter and CurrentSheet.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            Preferences.Set("FirstUse", GlobalVariables.gbFirstUse);
            Preferences.Set("Radius", GlobalVariables.gsStoneRadius);
            Preferences.Set("RememberCurrent", GlobalVariables.gbRememberCurrent);
            Preferences.Set("Correction", GlobalVariables.gsMeasureCorrection);
            Preferences.Set("FirstLetter", GlobalVariables.gsFirstLetter);
            Preferences.Set("NumberOfSheets", GlobalVariables.gsNumberOfSheets);
            Preferences.Set("CurrentSheet", GlobalVariables.gsCurrentSheet);
            
            // SavePropertiesAsync is started without being awaited, so the message below is sent
            // before it finishes; the message carries this page as sender and 1 as argument.
            Application.Current.SavePropertiesAsync();
            MessagingCenter.Send(this, "updateSettings", 1);
        }
    }
}
