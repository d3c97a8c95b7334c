/*
 * Runs one sheet's distance entry page: two teams, each with a CW and a CCW slot, a summary label
 * per team, and a keypad that edits a single entry field. The constructor builds the view model
 * and both grids, then selects the red CW slot. Choosing a slot asks myCuLSD for that slot's
 * numbers and caches them in the p_ fields. Keypad handlers only rewrite the entry text. OnOK
 * hands that text to myCuLSD.doOK, answers its negative result codes with alerts, refreshes the
 * display and writes every value to Preferences. Shared state is GlobalVariables.gsCurrent,
 * m_Measure2, m_bOverwriteWarning and the current selection inside myCuLSD, which OnOK may restore
 * around an awaited alert.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using CurlDistance.Services;
using CurlDistance.ViewModels;


namespace CurlDistance.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SheetPage : ContentPage
	{
		/// <summary>
		/// Keeps the sheet's values and the current team/turn selection; its selection and result
		/// methods return an int array read as [0] total, [1] first measure, [2] second measure.
		/// </summary>
		CuLSD myCuLSD;
		Grid LSDGrid, CalcGrid;
		ScrollView scroll;
		StackLayout stack;
		Label m_lblRedLSD, m_lblYellowLSD;
		/// <summary>
		/// The CW/CCW buttons are coloured headers and the ...Value buttons show the stored values;
		/// each header and its value button share one click handler, and the selected value button
		/// takes the team colour.
		/// </summary>
		Button m_lblRedCW, m_lblRedCCW, m_lblYellowCW, m_lblYellowCCW, m_lblRedCWValue, m_lblRedCCWValue, m_lblYellowCWValue, m_lblYellowCCWValue;
		Label m_lblUnit, m_lblDetail, m_lblSpace;
		Button m_btnM1, m_btnM2;
		/// <summary>
		/// Entry field holding "M1" or "M1+M2" with unit suffixes added by OnSelectNum; a blank
		/// entry is kept as a single space, so callers test it with Trim.
		/// </summary>
		public Label m_LSDValue;
		Button m_btnNum1, m_btnNum2, m_btnNum3, m_btnNum4, m_btnNum5, m_btnNum6, m_btnNum7, m_btnNum8, m_btnNum9, m_btnNum0;
		Button m_btnNumPoint, m_btnNumDel, m_btnNumOut, m_btnNumClear, m_btnOK;

		public SheetViewModel Item { get; set; } //our viewmodel

		/// <summary>
		/// m_Measure2 is true while keypad input goes into the part after '+'. When m_AutoOK is
		/// true, switching slot, Clear and Out commit the entry through OnOK.
		/// </summary>
		public bool m_Measure2, m_AutoOK;
		String m_SheetLetter = "";
		/// <summary>
		/// One-based sheet number; SetColour reads aSheetColors at m_SheetIndex-1, so it must be
		/// set before SetColour runs.
		/// </summary>
		int m_SheetIndex = 1;
		public bool m_UnitCM = true;
		double m_Fontsize;

		//colors for color buttons
		Color c_RedFont = Color.White, c_Red = Color.Red, c_YellowFont = Color.Black, c_Yellow = Color.Yellow;
		//colors for normal buttons
		Color c_NormalFont = Color.Black, c_Normal = Color.FromRgb(234, 234, 234); 
		
		/// <summary>
		/// Value button last highlighted; SelectCurrent uses it to reselect the slot when
		/// gbRememberCurrent is off.
		/// </summary>
		public Button m_selLSDButton;
		/// <summary>
		/// Set when the newly selected slot already has a total of zero or more; the next digit
		/// typed then vibrates once and clears the flag.
		/// </summary>
		public bool m_bOverwriteWarning = false;
		//these are used to show s(ummary) for the follow up
		int p_LSDM1 = -1;
		int p_LSDM2 = -1;
		int p_LSDTotal = -1;

		public SheetPage(int sheet)
		{
			//call control to assign properties
			InitializeComponent();

			// The page binding and Item are the same view model instance, so values pushed through
			// Item appear in the bound XAML.
			BindingContext = Item = new SheetViewModel ();

			String letter = "";
			// Only sheets 1..MAXSHEET get a letter from the table; any other number leaves it
			// empty, so SetSheetLetter derives one from gsFirstLetter.
			if (sheet > 0 && sheet <= GlobalVariables.MAXSHEET)
				letter = GlobalVariables.aSheetLetter[sheet - 1];
			Item.SheetID = sheet;
			Item.LoadItem();
			Item.SheetLetter = letter;
			m_SheetIndex = sheet;
			this.SetSheetLetter(letter);

			// m_Fontsize scales the Large button size in CreateGrid and CreateKey: 1 on iOS and
			// Android, 0.5 elsewhere, where the top padding is also a fixed 4.
			switch (Device.RuntimePlatform)
			{
				case Device.iOS:
					Padding = new Thickness(0, Device.GetNamedSize(NamedSize.Large, typeof(Button)), 0, 0);
					m_Fontsize = 1; 
					break;
				case Device.Android:
					Padding = new Thickness(0, Device.GetNamedSize(NamedSize.Large, typeof(Button)), 0, 0);
					m_Fontsize = 1;
					break;
				default:
					Padding = new Thickness(0, 4, 0, 0);
					m_Fontsize = .5;
					break;
			}
			// The buttons do not exist yet, so this call only fills the colour fields that
			// CreateGrid reads; the button colouring and Item.SetColour are skipped.
			SetColour();
			myCuLSD = new CuLSD();
			myCuLSD.m_Sheet = sheet;

			// The grids must exist before the simulated click, which colours the value buttons and
			// writes to m_LSDValue.
			CreateGrid();
			stack = new StackLayout();
			stack.Children.Add(LSDGrid);
			stack.Children.Add(CalcGrid);
			scroll = new ScrollView { Content = stack };
			Content = scroll;

			// simulate user selecting CW as default
			OnLblClickedRedCW(m_lblRedCWValue, EventArgs.Empty);
			ShowMButtons();
			// save list of values
			Item.SaveItem();
		}

        /// <summary>
        /// Preferences are reread on every appearance, so unit and auto-OK changes made elsewhere
        /// apply here. ClearFollowUp refreshes the p_ cache for the gsCurrent slot before
        /// ShowValues formats it, and SelectCurrent then re-highlights a slot.
        /// </summary>
        private void ContentPage_Appearing(object sender, EventArgs e)
        {
			SetColour();
			if (Preferences.ContainsKey("UnitCM"))
				m_UnitCM = GlobalVariables.gbUnitCM =
					Preferences.Get("UnitCM", true);
			if (Preferences.ContainsKey("AutoOK"))
				m_AutoOK = Preferences.Get("AutoOK", true);
			ClearFollowUp();
			ShowValues();
			ShowUnit();
			ShowOK();
			SelectCurrent();
		}

        public void SetSheetLetter (String sheetletter = "")
		{
			// An empty letter is derived from gsFirstLetter. With a value of 1 or more it is a
			// capital letter: index 3 and first letter 1 give code 3+1+64-1 = 67, "C". With 0 or
			// less it is a number: index 3 and first letter 0 give "2".
			if (sheetletter == "")
            {
				if (GlobalVariables.gsFirstLetter <= 0)
                {
					sheetletter = ((m_SheetIndex - GlobalVariables.gsFirstLetter - 1).ToString());
				}
				else
                {
					sheetletter = char.ConvertFromUtf32(m_SheetIndex + GlobalVariables.gsFirstLetter + 64 - 1);
				}
				if (Device.RuntimePlatform == Device.iOS)
					IconImageSource = ("Sheet" + sheetletter + ".png");

            }
			m_SheetLetter = sheetletter;
			Title = "Sheet " + m_SheetLetter;
			// The icon file name is built only from single-character letters, so derived numbers
			// of two digits get no icon here.
			if (sheetletter.Length == 1)
				if (Device.RuntimePlatform == Device.iOS)
					IconImageSource = ("Sheet" + sheetletter + ".png");
		}

		public void SetColour()
        {
			// The theme check uses UserAppTheme set by the app, not the system theme.
			bool isDark = (Application.Current.UserAppTheme == OSAppTheme.Dark);

			c_Red = GlobalVariables.aSheetColors[m_SheetIndex-1,0];
			// Dark text on light sheet colours and white text on dark ones; red switches only
			// above 0.5 luminosity, yellow already at 0.5.
			if (c_Red.Luminosity > .50)
				c_RedFont = Color.Black;
			else
				c_RedFont = Color.White;

			c_Yellow = GlobalVariables.aSheetColors[m_SheetIndex-1,1];
			if (c_Yellow.Luminosity >= .50)
				c_YellowFont = Color.Black;
			else
				c_YellowFont = Color.White;


			// These four resource keys must be defined in the application resources, or the lookup
			// throws before any colour is applied.
			c_Normal = isDark ? (Color)Application.Current.Resources["ButtonBackgroundColorDark"] : (Color)Application.Current.Resources["ButtonBackgroundColorLight"];
			c_NormalFont = isDark ? (Color)Application.Current.Resources["ButtonTextColorDark"] : (Color)Application.Current.Resources["ButtonTextColorLight"];

			// The constructor calls SetColour before CreateGrid, when these buttons are still
			// null.
			if (m_lblRedCW != null && m_lblRedCCW != null && m_lblYellowCW != null && m_lblYellowCCW != null)
			{
				m_lblRedCW.TextColor = c_RedFont;
				m_lblRedCW.BackgroundColor = c_Red;
				m_lblRedCCW.TextColor = c_RedFont;
				m_lblRedCCW.BackgroundColor = c_Red;

				m_lblYellowCW.TextColor = c_YellowFont;
				m_lblYellowCW.BackgroundColor = c_Yellow;
				m_lblYellowCCW.TextColor = c_YellowFont;
				m_lblYellowCCW.BackgroundColor = c_Yellow;
				// Store the colors for SheetItemPage
				Item.SetColour(c_Red, c_RedFont, c_Yellow, c_YellowFont);
				
            }
        }

		/// <summary>
		/// Creates the stones and totals (LSDGrid) and the entry with its keypad (CalcGrid).
		/// </summary>
		private void CreateGrid()
		{
			// Every control on the page derives its size from this base, scaled by the platform
			// factor.
			double fontsize = Device.GetNamedSize(NamedSize.Large, typeof(Button)) * m_Fontsize;

			// Four equal columns: row 0 holds the two team summaries spanning two columns each,
			// row 1 the CW/CCW headers, row 2 the value buttons in the same columns.
			LSDGrid = new Grid { Padding = new Thickness(4), ColumnSpacing = 4, RowSpacing = 4 };
			for (int i = 0; i < 4; i++)
				LSDGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			m_lblRedLSD = new Label { Text = "", FontSize = fontsize, HorizontalTextAlignment = TextAlignment.Center };
			m_lblYellowLSD = new Label { Text = "", FontSize = fontsize, HorizontalTextAlignment = TextAlignment.Center };
			AddChild(LSDGrid, m_lblRedLSD, 0, 0, 1, 2);
			AddChild(LSDGrid, m_lblYellowLSD, 0, 2, 1, 2);

			m_lblRedCW = new Button { Text = "CW", FontSize = fontsize, TextColor = c_RedFont, BackgroundColor = c_Red };
			m_lblRedCCW = new Button { Text = "CCW", FontSize = fontsize, TextColor = c_RedFont, BackgroundColor = c_Red };
			m_lblYellowCW = new Button { Text = "CW", FontSize = fontsize, TextColor = c_YellowFont, BackgroundColor = c_Yellow };
			m_lblYellowCCW = new Button { Text = "CCW", FontSize = fontsize, TextColor = c_YellowFont, BackgroundColor = c_Yellow };
			m_lblRedCWValue = new Button { Text = "", FontSize = fontsize, TextColor = c_NormalFont, BackgroundColor = c_Normal };
			m_lblRedCCWValue = new Button { Text = "", FontSize = fontsize, TextColor = c_NormalFont, BackgroundColor = c_Normal };
			m_lblYellowCWValue = new Button { Text = "", FontSize = fontsize, TextColor = c_NormalFont, BackgroundColor = c_Normal };
			m_lblYellowCCWValue = new Button { Text = "", FontSize = fontsize, TextColor = c_NormalFont, BackgroundColor = c_Normal };

			m_lblRedCW.Clicked += OnLblClickedRedCW;
			m_lblRedCWValue.Clicked += OnLblClickedRedCW;
			m_lblRedCCW.Clicked += OnLblClickedRedCCW;
			m_lblRedCCWValue.Clicked += OnLblClickedRedCCW;
			m_lblYellowCW.Clicked += OnLblClickedYellowCW;
			m_lblYellowCWValue.Clicked += OnLblClickedYellowCW;
			m_lblYellowCCW.Clicked += OnLblClickedYellowCCW;
			m_lblYellowCCWValue.Clicked += OnLblClickedYellowCCW;

			AddChild(LSDGrid, m_lblRedCW, 1, 0);
			AddChild(LSDGrid, m_lblRedCCW, 1, 1);
			AddChild(LSDGrid, m_lblYellowCW, 1, 2);
			AddChild(LSDGrid, m_lblYellowCCW, 1, 3);
			AddChild(LSDGrid, m_lblRedCWValue, 2, 0);
			AddChild(LSDGrid, m_lblRedCCWValue, 2, 1);
			AddChild(LSDGrid, m_lblYellowCWValue, 2, 2);
			AddChild(LSDGrid, m_lblYellowCCWValue, 2, 3);

			// Row 0 is the entry spanning three columns with the unit label, row 1 the detail line
			// across all four, row 2 the M1/+M2 toggles, rows 3 to 6 the keypad, with OK spanning
			// the last two columns.
			CalcGrid = new Grid { Padding = new Thickness(4), ColumnSpacing = 4, RowSpacing = 4 };
			for (int i = 0; i < 4; i++)
				CalcGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

			m_LSDValue = new Label { Text = " ", FontSize = fontsize * 1.5, HorizontalTextAlignment = TextAlignment.End };
			m_lblUnit = new Label { Text = "cm", FontSize = fontsize, VerticalTextAlignment = TextAlignment.Center };
			m_lblDetail = new Label { Text = "", FontSize = fontsize * 0.7, HorizontalTextAlignment = TextAlignment.Center };
			m_lblSpace = new Label { Text = " ", FontSize = fontsize * 0.5 };
			AddChild(CalcGrid, m_LSDValue, 0, 0, 1, 3);
			AddChild(CalcGrid, m_lblUnit, 0, 3);
			AddChild(CalcGrid, m_lblDetail, 1, 0, 1, 4);

			m_btnM1 = new Button { Text = "M1", FontSize = fontsize, TextColor = c_NormalFont };
			m_btnM2 = new Button { Text = "+M2", FontSize = fontsize, TextColor = c_NormalFont };
			m_btnM1.Clicked += OnSelectM1;
			m_btnM2.Clicked += OnSelectM2;
			AddChild(CalcGrid, m_btnM1, 2, 0);
			AddChild(CalcGrid, m_btnM2, 2, 1);
			AddChild(CalcGrid, m_lblSpace, 2, 2, 1, 2);

			// Digits, the point and the delete key all go to OnSelectNum, which tells them apart
			// by comparing the sender with these fields, so the fields must keep these button
			// instances.
			m_btnNum7 = CreateKey("7", OnSelectNum, 3, 0);
			m_btnNum8 = CreateKey("8", OnSelectNum, 3, 1);
			m_btnNum9 = CreateKey("9", OnSelectNum, 3, 2);
			m_btnNumDel = CreateKey("<-X", OnSelectNum, 3, 3);
			m_btnNum4 = CreateKey("4", OnSelectNum, 4, 0);
			m_btnNum5 = CreateKey("5", OnSelectNum, 4, 1);
			m_btnNum6 = CreateKey("6", OnSelectNum, 4, 2);
			m_btnNumClear = CreateKey("Clear", OnDoClear, 4, 3);
			m_btnNum1 = CreateKey("1", OnSelectNum, 5, 0);
			m_btnNum2 = CreateKey("2", OnSelectNum, 5, 1);
			m_btnNum3 = CreateKey("3", OnSelectNum, 5, 2);
			m_btnNumOut = CreateKey("Out", OnOut, 5, 3);
			m_btnNum0 = CreateKey("0", OnSelectNum, 6, 0);
			m_btnNumPoint = CreateKey(".", OnSelectNum, 6, 1);
			m_btnOK = CreateKey("OK", OnOK, 6, 2, 2);
		}

		/// <summary>
		/// Builds one keypad button in the normal colours, wires its handler and places it on
		/// CalcGrid only.
		/// </summary>
		private Button CreateKey(string text, EventHandler handler, int row, int column, int columnspan = 1)
		{
			Button key = new Button { Text = text, FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)) * m_Fontsize, TextColor = c_NormalFont, BackgroundColor = c_Normal };
			key.Clicked += handler;
			AddChild(CalcGrid, key, row, column, 1, columnspan);
			return key;
		}

		/// <summary>
		/// Rejects negative positions, spans of zero or less and a null view before setting the
		/// Grid attached properties; the properties are set before the view is added to the grid.
		/// </summary>
		public void AddChild(Grid grid, View view, int row, int column, int rowspan = 1, int columnspan = 1)
		{
			if (row < 0)
				throw new ArgumentOutOfRangeException(nameof(row));
			if (column < 0)
				throw new ArgumentOutOfRangeException(nameof(column));
			if (rowspan <= 0)
				throw new ArgumentOutOfRangeException(nameof(rowspan));
			if (columnspan <= 0)
				throw new ArgumentOutOfRangeException(nameof(columnspan));
			if (view is null)
				throw new ArgumentNullException(nameof(view));

			Grid.SetRow(view, row);
			Grid.SetRowSpan(view, rowspan);
			Grid.SetColumn(view, column);
			Grid.SetColumnSpan(view, columnspan);

			grid.Children.Add(view);

		}

		#region buttons and values
		public void StoreValues()
        {
			string p_KEY = "", p_QUAL="";
			// Keys use a zero-based sheet number: sheet 1, team 0, turn 1 gives
			// "aLSDPlayer.S0.T0.1" and "aLSDValue.S0.T0.1.0" to ".2".
			int sheet = myCuLSD.m_Sheet - 1;
			// Loop Teams
			for (int t = 0; t < 2; t++)
			{
				p_QUAL = ".S" + sheet + ".T" + t;

				for (int i = 0; i < 2; i++)
				{
					p_KEY = p_QUAL + "." + i;
					Preferences.Set("aLSDPlayer" + p_KEY, GlobalVariables.aSelectedPlayerID[sheet, t, i]);
					Preferences.Set("aLSDValue" + p_KEY + ".0", GlobalVariables.aLSDValue[sheet, t, i, 0]);
					Preferences.Set("aLSDValue" + p_KEY + ".1", GlobalVariables.aLSDValue[sheet, t, i, 1]);
					Preferences.Set("aLSDValue" + p_KEY + ".2", GlobalVariables.aLSDValue[sheet, t, i, 2]);
				} //endfor i
				// Totals
				Preferences.Set("aLSDTotal" + p_KEY, GlobalVariables.aLSDTotalValue[sheet, t]);
			}

			Item.SaveItem();
		}

		public void ResetValues()
		{
			// The colours are refreshed first so the entry background reset and the red CW
			// highlight use the current theme.
			SetColour();
			m_LSDValue.BackgroundColor = c_Normal;
			// ClearLSD returns the cleared values in the same array layout, so the p_ cache
			// matches the emptied sheet.
			int[] aLSD = myCuLSD.ClearLSD();
			p_LSDM1 = aLSD[1];
			p_LSDM2 = aLSD[2];
			p_LSDTotal = aLSD[0];
			// The simulated click sets gsCurrent to 1, and the line below sets it to 0, which
			// matches no branch in SelectCurrent or ClearFollowUp.
			OnLblClickedRedCW(m_lblRedCWValue, EventArgs.Empty);
			m_Measure2 = false;
			m_bOverwriteWarning = false;
			GlobalVariables.gsCurrent = 0;
			ShowValues();
			ShowMButtons();
			ShowOK();
			ShowUnit();
			// StoreValues runs last so the cleared values are written to Preferences and the view
			// model.
			StoreValues();
		}

		public void ClearFollowUp()
		{
			// refresh value entry boxes in case it is required 
			int[] aLSD = myCuLSD.SetSelectedLSD(1, 1);
			if (GlobalVariables.gsCurrent == 1)
				aLSD = myCuLSD.SetSelectedLSD(1, 1);
			if (GlobalVariables.gsCurrent == 2)
				aLSD = myCuLSD.SetSelectedLSD(1, 2);
			if (GlobalVariables.gsCurrent == 3)
				aLSD = myCuLSD.SetSelectedLSD(2, 1);
			if (GlobalVariables.gsCurrent == 4)
				aLSD = myCuLSD.SetSelectedLSD(2, 2);
			p_LSDM1 = aLSD[1];
			p_LSDM2 = aLSD[2];
			p_LSDTotal = aLSD[0];

		}

		/// <summary>
		/// The hint is written only while the red CW value is empty, so a detail line that already
		/// shows a result stays; the unit label is always updated.
		/// </summary>
		public void ShowUnit()
		{
			if (m_UnitCM)
			{
				if (m_lblRedCWValue.Text == "")
					m_lblDetail.Text = "Enter distance in mm or cm ";
				m_lblUnit.Text = "cm";

			}
			else
			{
				if (m_lblRedCWValue.Text == "")
					m_lblDetail.Text = "Enter distance in inch and x/100 inches ";
				m_lblUnit.Text = "inch";
			}
		}

		public String getStone()
        {
			// gsLSFESign is read as a hexadecimal code point; text that is not hexadecimal makes
			// Int32.Parse throw FormatException.
			return char.ConvertFromUtf32(Int32.Parse(GlobalVariables.gsLSFESign, System.Globalization.NumberStyles.HexNumber));
        }
		public void ShowValues()
		{
			// The team's stone symbol is put in front when GetLSFE is true for that team.
			m_lblRedLSD.Text = (myCuLSD.GetLSFE(1) ? getStone() + " " : "") + myCuLSD.GetStringValue(1, 0, m_UnitCM);
			// An empty summary becomes "." with its text colour set to the background further
			// down, so the label is never empty and the dot does not show.
			if (m_lblRedLSD.Text == string.Empty)
            {
				m_lblRedLSD.Text = ".";
				m_lblRedLSD.HorizontalTextAlignment = TextAlignment.Start;
			}
            else
            {
				m_lblRedLSD.HorizontalTextAlignment = TextAlignment.Center;
            }

			m_lblRedCWValue.Text = myCuLSD.GetStringValue(1, 1, m_UnitCM);
			m_lblRedCCWValue.Text = myCuLSD.GetStringValue(1, 2, m_UnitCM);
			m_lblYellowLSD.Text = (myCuLSD.GetLSFE(2) ? getStone() + " " : "") + myCuLSD.GetStringValue(2, 0, m_UnitCM);
			if (m_lblYellowLSD.Text == string.Empty)
			{
				m_lblYellowLSD.Text = ".";
				m_lblYellowLSD.HorizontalTextAlignment = TextAlignment.End;
			}
			else
			{
				m_lblYellowLSD.HorizontalTextAlignment = TextAlignment.Center;
			}
			m_lblYellowCWValue.Text = myCuLSD.GetStringValue(2, 1, m_UnitCM);
			m_lblYellowCCWValue.Text = myCuLSD.GetStringValue(2, 2, m_UnitCM);

			// Below gsOut the entry shows the measure parts (M2 below zero selects the
			// single-measure form); at or above gsOut only the total is shown.
			if (p_LSDTotal < GlobalVariables.gsOut)
			{
				if (p_LSDM2 < 0)
					ShowLSDValue(p_LSDM1, p_LSDTotal);
				else
					ShowLSDValue(p_LSDM1, p_LSDM2, p_LSDTotal);
			}
			else
				ShowLSDValue(p_LSDTotal);

			// The team colour marks the summary label of a team whose GetLSFE is true; the others
			// use the normal colours.
			m_lblRedLSD.BackgroundColor = (myCuLSD.GetLSFE(1) ? c_Red : c_Normal);
			m_lblRedLSD.TextColor = (myCuLSD.GetLSFE(1) ? c_RedFont : c_NormalFont);
			m_lblYellowLSD.BackgroundColor = (myCuLSD.GetLSFE(2) ? c_Yellow : c_Normal);
			m_lblYellowLSD.TextColor = (myCuLSD.GetLSFE(2) ? c_YellowFont : c_NormalFont);
			if (m_lblRedLSD.Text == ".")
				m_lblRedLSD.TextColor = m_lblRedLSD.BackgroundColor;
			if (m_lblYellowLSD.Text == ".")
				m_lblYellowLSD.TextColor = m_lblYellowLSD.BackgroundColor;
			Item.SetValues(m_lblRedLSD.Text, m_lblYellowLSD.Text);

		}

		/// <summary>
		/// Without auto-OK the OK button takes the theme accent colour; with it, the default
		/// colour.
		/// </summary>
		public void ShowOK()
        {
            if (m_AutoOK)
            {
				m_btnOK.BackgroundColor = Color.Default;
				
			}
            else
            {
				m_btnOK.SetAppThemeColor(Button.BackgroundColorProperty, (Color)Application.Current.Resources["AccentColorLight"], (Color)Application.Current.Resources["AccentColorDark"]);
			}
		}
		/// <summary>
		/// Values are whole millimetres. 1234 gives "123.4cm" in metric and 1234*10/254.0 = 48.58
		/// gives "48.58''" in inches; -2 gives "error" and any other negative a blank.
		/// </summary>
		private string FormatValue(int lsd)
		{
			if (lsd >= 0)
            {
                if (m_UnitCM)
                {
					return String.Format("{0}.{1}cm", (lsd / 10), lsd % 10);
				}
				else
                {
					return String.Format("{0:0.00}''", (lsd * 10 / 254.0));
				}
				
			}
			else if (lsd == -2)
				return "error";
            else
				return " ";
		}
		private void ShowLSDValue(int lsd)
		{
			m_LSDValue.Text = FormatValue(lsd);
			// Keeps the entry at least one space wide so the Trim tests elsewhere read it as
			// empty.
			if (m_LSDValue.Text.Trim() == string.Empty)
				m_LSDValue.Text = " ";
			m_lblDetail.Text = FormatValue(lsd);
		}
		/// <summary>
		/// With a measure correction, M1 is shown as a part only when 0 &lt;= M1 &lt;= total -
		/// radius - correction; radius 145, correction 10 and total 500 allow M1 up to 345, giving
		/// "30.0cm+radius-laser = 50.0cm" for M1 300. Otherwise only the total is shown.
		/// </summary>
		private void ShowLSDValue(int lsdM1, int lsd)
		{
			string stone = "+radius";
			if (GlobalVariables.gsStoneRadius == 0)
				stone = "";
			if (GlobalVariables.gsMeasureCorrection != 0)
			{
				if (lsdM1 < 0 || lsdM1 > (lsd - GlobalVariables.gsStoneRadius - GlobalVariables.gsMeasureCorrection))
				{
					ShowLSDValue(lsd);
				}
				else
				{
					m_LSDValue.Text = FormatValue(lsdM1);
					m_lblDetail.Text = FormatValue(lsdM1) + stone + "-laser = " + FormatValue(lsd);
				}
			}
			else
			{
				// Without a correction, any M1 below the total is shown as a part, e.g. M1 300 and
				// total 450 give "30.0cm+radius = 45.0cm".
				if (lsdM1 >= lsd)
				{
					ShowLSDValue(lsd);
				}
				else
				{
					m_LSDValue.Text = FormatValue(lsdM1);
					m_lblDetail.Text = FormatValue(lsdM1) + stone + " = " + FormatValue(lsd);
				}
			}
		}
		/// <summary>
		/// A negative M2 falls back to showing the total alone; otherwise both parts and their sum
		/// are shown.
		/// </summary>
		private void ShowLSDValue(int lsdM1, int lsdM2, int lsd)
		{
			if (lsdM2 < 0)
				ShowLSDValue(lsd);
			else
			{
				m_LSDValue.Text = FormatValue(lsdM1) + "+" + FormatValue(lsdM2);
				m_lblDetail.Text = FormatValue(lsdM1) + "+" + FormatValue(lsdM2) + " = " + FormatValue(lsd);
			}
		}
		/// <summary>
		/// Resets all four value buttons to the normal colours before one of them is highlighted.
		/// </summary>
		private void UnSelectAll()
		{
			m_lblRedCWValue.TextColor = c_NormalFont;
			m_lblRedCWValue.BackgroundColor = c_Normal;
			m_lblRedCCWValue.TextColor = c_NormalFont;
			m_lblRedCCWValue.BackgroundColor = c_Normal;
			m_lblYellowCWValue.TextColor = c_NormalFont;
			m_lblYellowCWValue.BackgroundColor = c_Normal;
			m_lblYellowCCWValue.TextColor = c_NormalFont;
			m_lblYellowCCWValue.BackgroundColor = c_Normal;
		}

		/// <summary>
		/// This selects the last selected yellow or red player button.
		/// </summary>
		private void SelectCurrent()
		{
			// With gbRememberCurrent the slot comes from gsCurrent, which outlives this page;
			// otherwise from m_selLSDButton on this page. Each call runs the click handler, so
			// with auto-OK it also commits the entry.
			if (GlobalVariables.gbRememberCurrent)
			{
				EventArgs s = new EventArgs();
				if (GlobalVariables.gsCurrent == 1)
                {
					OnLblClickedRedCW(m_lblRedCWValue, s);
				}
				if (GlobalVariables.gsCurrent == 2)
				{
					OnLblClickedRedCCW(m_lblRedCCWValue, s);
				}
				if (GlobalVariables.gsCurrent == 3)
                {
					OnLblClickedYellowCW(m_lblYellowCWValue, s);
				}
				if (GlobalVariables.gsCurrent == 4)
                {
					OnLblClickedYellowCCW(m_lblYellowCCWValue, s);
				}
			}
            else
            {
				EventArgs s = new EventArgs();
				if (m_selLSDButton == m_lblRedCWValue)
					OnLblClickedRedCW(m_lblRedCWValue, s);

				if (m_selLSDButton == m_lblRedCCWValue)
					OnLblClickedRedCCW(m_lblRedCCWValue, s);

				if (m_selLSDButton == m_lblYellowCWValue)
					OnLblClickedYellowCW(m_lblYellowCWValue, s);

				if (m_selLSDButton == m_lblYellowCCWValue)
					OnLblClickedYellowCCW(m_lblYellowCCWValue, s);
			}
		}
		/// <summary>
		/// The auto-OK commit runs before SetSelectedLSD, while myCuLSD still points at the slot
		/// being left. The new slot's cached values then set the overwrite flag, and M2 mode
		/// follows whether a second measure is stored.
		/// </summary>
		private void OnLblClickedRedCW(object sender, EventArgs e)
		{
			if (m_AutoOK)
				OnOK(sender, e);
			UnSelectAll();
			m_selLSDButton = m_lblRedCWValue;
			m_lblRedCWValue.TextColor = c_RedFont;
			m_lblRedCWValue.BackgroundColor = c_Red;
			int[] aLSD = myCuLSD.SetSelectedLSD(1, 1);
			
			p_LSDM1 = aLSD[1];
			p_LSDM2 = aLSD[2];
			p_LSDTotal = aLSD[0];
			m_bOverwriteWarning = (p_LSDTotal >= 0);
			GlobalVariables.gsCurrent = 1;

			ShowValues();

			// An error total blanks the entry and forces M1 mode, so the user starts over on this
			// slot.
			if (p_LSDTotal == -2)
            {
				m_LSDValue.Text = " ";
				m_Measure2 = false;
			}
            else
            {
				m_Measure2 = (p_LSDM2 >= 0);
			}

			ShowMButtons();

		}

		/// <summary>
		/// Same steps as red CW for team 1, turn 2; gsCurrent becomes 2.
		/// </summary>
		private void OnLblClickedRedCCW(object sender, EventArgs e)
		{
			if (m_AutoOK)
				OnOK(sender, e);
			UnSelectAll();
			m_selLSDButton = m_lblRedCCWValue;
			m_lblRedCCWValue.TextColor = c_RedFont;
			m_lblRedCCWValue.BackgroundColor = c_Red;
			int[] aLSD = myCuLSD.SetSelectedLSD(1, 2);
			p_LSDM1 = aLSD[1];
			p_LSDM2 = aLSD[2];
			p_LSDTotal = aLSD[0];
			m_bOverwriteWarning = (p_LSDTotal >= 0);
			GlobalVariables.gsCurrent = 2;
			ShowValues();
			if (p_LSDTotal == -2)
			{
				m_LSDValue.Text = " ";
				m_Measure2 = false;
			}
			else
			{
				m_Measure2 = (p_LSDM2 >= 0);
			}
			ShowMButtons();
		}

		/// <summary>
		/// Same steps for team 2, turn 1; gsCurrent becomes 3.
		/// </summary>
		private void OnLblClickedYellowCW(object sender, EventArgs e)
		{
			if (m_AutoOK)
				OnOK(sender, e);
			UnSelectAll();
			m_selLSDButton = m_lblYellowCWValue;
			m_lblYellowCWValue.TextColor = c_YellowFont;
			m_lblYellowCWValue.BackgroundColor = c_Yellow;
			int[] aLSD = myCuLSD.SetSelectedLSD(2, 1);
			p_LSDM1 = aLSD[1];
			p_LSDM2 = aLSD[2];
			p_LSDTotal = aLSD[0];
			m_bOverwriteWarning = (p_LSDTotal >= 0);
			GlobalVariables.gsCurrent = 3;
			ShowValues();
			if (p_LSDTotal == -2)
			{
				m_LSDValue.Text = " ";
				m_Measure2 = false;
			}
			else
			{
				m_Measure2 = (p_LSDM2 >= 0);
			}
			ShowMButtons();
		}

		/// <summary>
		/// Same steps for team 2, turn 2; gsCurrent becomes 4.
		/// </summary>
		private void OnLblClickedYellowCCW(object sender, EventArgs e)
		{
			if (m_AutoOK)
				OnOK(sender, e);
			UnSelectAll();
			m_selLSDButton = m_lblYellowCCWValue;
			m_lblYellowCCWValue.TextColor = c_YellowFont;
			m_lblYellowCCWValue.BackgroundColor = c_Yellow;
			int[] aLSD = myCuLSD.SetSelectedLSD(2, 2);
			p_LSDM1 = aLSD[1];
			p_LSDM2 = aLSD[2];
			p_LSDTotal = aLSD[0];
			m_bOverwriteWarning = (p_LSDTotal >= 0);
			GlobalVariables.gsCurrent = 4;
			ShowValues();
			if (p_LSDTotal == -2)
			{
				m_LSDValue.Text = " ";
				m_Measure2 = false;
			}
			else
			{
				m_Measure2 = (p_LSDM2 >= 0);
			}
			ShowMButtons();
		}

		public async void OnDoClear(object sender, EventArgs e)
		{
			// With text in the entry, Clear only edits it through OnSelectNum (the sender is the
			// Clear button) and, with auto-OK, commits the result; only an empty entry asks before
			// ResetValues.
			if (!String.IsNullOrEmpty(m_LSDValue.Text.Trim()))
			{
				OnSelectNum(sender, e);
				if (m_AutoOK)
					OnOK(sender, e);
				
			}
			else
			{
				string sMessage = "The values of this sheet will be deleted (no undo). Is it Ok to continue?";
				if (Device.RuntimePlatform == Device.UWP)
					sMessage = "The values of ALL sheets will be deleted (no undo). Is it Ok to continue?";
				bool clear = await DisplayAlert("Confirm clearing values",sMessage , "Yes", "No");

				if (clear)
				{
					m_bOverwriteWarning = false;
					ResetValues();
					if (String.IsNullOrEmpty(m_LSDValue.Text))
					{
						m_LSDValue.Text = " ";
					}
				}
			}
		}

		/// <summary>
		/// Sets the current stone as outside of the house
		/// </summary>
		protected void OnOut(object sender, EventArgs e)
		{
			// Acts only on an empty entry in M1 mode; it sets all three cached values to gsOut and
			// shows it, but stores nothing unless auto-OK calls OnOK.
			if (String.IsNullOrEmpty(m_LSDValue.Text.Trim()) && !m_Measure2)
			{
				p_LSDM1 = GlobalVariables.gsOut;
				p_LSDM2 = -1;
				p_LSDTotal = GlobalVariables.gsOut;

				ShowLSDValue(p_LSDTotal);

				if (m_AutoOK)
					OnOK(sender, e);

			}
		}

		/// <summary>
		/// Reads the input field and verifies it
		/// </summary>
		protected async void OnOK(object sender, EventArgs e)
		{
			
			// Runs when there is typed text, or when the slot already has a total, so an unchanged
			// value is submitted again.
			if (!String.IsNullOrEmpty(m_LSDValue.Text.Trim()) || p_LSDTotal >= 0)
			{
				// doOK parses the entry text. Negative totals are result codes: -2 impossible
				// pair, -99 negative result, other negatives a double measure not covering the
				// pin.
				int[] aLSD = myCuLSD.doOK(m_LSDValue.Text.Trim(), m_UnitCM);
				int nTeamNew = -1;
				int nTurnNew = -1;
				bool m2_keep = false;
				if (aLSD[0] == -2)
				{
					try
					{
						Vibration.Vibrate(TimeSpan.FromMilliseconds(750));
					}
					catch (Exception)
					{
					}
					await DisplayAlert("Impossible values", "The values " + FormatValue(aLSD[1]) + " and " +
						FormatValue(aLSD[2]) + " do not touch the stone", "OK");
					// Keeps M2 mode after the alert so the second value can be corrected.
					m2_keep = true;
				}
				else if (aLSD[0] == -99)
                {
					try
					{
						Vibration.Vibrate(TimeSpan.FromMilliseconds(750));
					}
					catch (Exception)
					{
					}
					await DisplayAlert("Impossible value", "The value " + FormatValue(aLSD[1]) + " would result in a negative LSD - please check", "OK");
				}
				else if (aLSD[0] < 0 && aLSD[1] != -1 && aLSD[2] != -1)
				{
					int nTeamOld = -1;
					int nTurnOld = -1;
					String LSDValueOld = m_LSDValue.Text;
					// When called from a slot click, the handler goes on after the first await and
					// selects the new slot, so the slot being committed is remembered here and
					// restored after the alert.
					if (m_AutoOK)
                    {
						nTeamOld = myCuLSD.m_Team;
						nTurnOld = myCuLSD.m_Turn;
                    }
					try
					{
						Vibration.Vibrate(TimeSpan.FromMilliseconds(500));
					}
					catch (Exception)
					{
					}
					// Another handler can change m_LSDValue while this alert is open, so the text
					// saved before it is used.
					bool continueWith = await DisplayAlert("Check your values", "With the values "
							+ FormatValue(aLSD[1]) + " and " + FormatValue(aLSD[2])
							+ ", the stone is not covering the pin. Single measuring should be used.", "Continue anyway", "Clear values");
					if (m_AutoOK)
                    {
						nTeamNew = myCuLSD.m_Team;
						nTurnNew = myCuLSD.m_Turn;
						// Records the slot the click moved to, then puts myCuLSD back on the slot
						// this value belongs to.
						aLSD = myCuLSD.SetSelectedLSD(nTeamOld, nTurnOld);
					}
					if (continueWith)
					{
						// Calls doOK again with the saved text and true as third argument, after
						// the user chose to continue.
						aLSD = myCuLSD.doOK(LSDValueOld, m_UnitCM, true);
					}
					else
					{
						myCuLSD.m_LSD = "";
						aLSD = myCuLSD.ClearCurrentLSD();
					}
				}
				else if (aLSD[0] >= 0 && aLSD[0] < (GlobalVariables.gsStoneRadius - 3) &&
					aLSD[2] == -1)
				{
					int TeamOld = -1;
					int TurnOld = -1;
					String LSDValueOld = m_LSDValue.Text;

					if (m_AutoOK)
					{
						TeamOld = myCuLSD.m_Team;
						TurnOld = myCuLSD.m_Turn;
					}
					try
					{
						Vibration.Vibrate(TimeSpan.FromMilliseconds(250));
					}
					catch (Exception)
					{
					}
					String s = "The LSD distance " + FormatValue(aLSD[0]) + " indicates that the stone is covering the pin. Double measuring should be used.";
					if (GlobalVariables.gsStoneRadius == 0)
						s = "The LSD distance " + FormatValue(aLSD[0]) + " could be wrong, please check again.";
					bool continueWith = await DisplayAlert("Check your measurement", s , "Continue anyway", "Clear values");
					if (m_AutoOK)
					{
						nTeamNew = myCuLSD.m_Team;
						nTurnNew = myCuLSD.m_Turn;
						// jump back to current
						aLSD = myCuLSD.SetSelectedLSD(TeamOld, TurnOld);
					}
					if (!continueWith)
					{
						myCuLSD.m_LSD = "";
						aLSD = myCuLSD.ClearCurrentLSD();
					}
				}
				else if (aLSD[1] == -GlobalVariables.gsOut)
				{
					await DisplayAlert("Value set to 199.6", "The value shows that the stone is outside of the house."
						, "OK");
					aLSD[1] = GlobalVariables.gsOut;
				}
				p_LSDM1 = aLSD[1];
				p_LSDM2 = aLSD[2];
				p_LSDTotal = aLSD[0];
				ShowValues();
				// M2 mode stays on after an impossible pair or when a second measure is stored.
				m_Measure2 = (m2_keep || p_LSDM2 >= 0);
				// Only when a click moved the selection during an alert is the new slot reselected
				// and its values shown.
				if (m_AutoOK && nTeamNew >= 1 && nTurnNew >= 1)
				{
					aLSD = myCuLSD.SetSelectedLSD(nTeamNew, nTurnNew);
					p_LSDM1 = aLSD[1];
					p_LSDM2 = aLSD[2];
					p_LSDTotal = aLSD[0];
					ShowValues();
				}
				ShowMButtons();
				// Here the warning needs a total above zero, while the click handlers also accept
				// zero.
				m_bOverwriteWarning = (p_LSDTotal > 0);
				StoreValues();

				// Persists the application properties after the Preferences writes.
				await Application.Current.SavePropertiesAsync();
			}
		}

		/// <summary>
		/// Splits the entry at '+', edits only the active part, strips its unit suffix, applies the
		/// key and adds the suffix again. In metric, "12mm" plus key 3 gives "123mm"; a point then
		/// gives "123.cm", since any dot switches the suffix to cm. Inches get "''".
		/// </summary>
		protected void OnSelectNum(object sender, EventArgs e)
		{
			string s = m_LSDValue.Text;
			string m1 = "", m2 = "", sn;
			if (!string.IsNullOrEmpty(s))
			{
				string[] values = s.Split('+');
				if (!string.IsNullOrEmpty(values[0]))
					m1 = values[0];

				if (values.Length > 1)
					if (!string.IsNullOrEmpty(values[1]))
						m2 = values[1];
			}
			sn = m1;
			if (m_Measure2)
				sn = m2;
			sn = sn.Replace("mm", "");
			sn = sn.Replace("''", "");
			sn = sn.Replace("cm", "");
			// In M2 mode Clear keeps the first part and leaves "M1+", so only the second measure
			// is cleared.
			if (sender == m_btnNumClear)
			{
				sn = "";
				m2 = "";
				if (!m_Measure2)
					m1 = "";
				m_bOverwriteWarning = false;
			}
			else if (sender == m_btnNumDel)
			{
				if (sn.Length > 0)
					sn = sn.Substring(0, sn.Length - 1);
				else sn = "";
				m_bOverwriteWarning = false;
			}
			else if (sender == m_btnNumPoint && sn.IndexOf('.') >= 0)
			{
				if (sn == null)
					sn = "";
			}
			else
			{
				// The first digit typed over an already stored value vibrates; on non-iOS
				// platforms the vibration runs twice.
				if (!string.IsNullOrEmpty(s) && m_bOverwriteWarning)
				{
					try
					{
						Vibration.Vibrate();
					}
					catch (Exception)
					{
					}
					if (Device.RuntimePlatform != "iOS")
					{
						try
						{
							Vibration.Vibrate();
						}
						catch (Exception)
						{
						}
					}
					m_bOverwriteWarning = false;
				}

				// Input stops at seven characters in the active part, counted without the unit
				// suffix.
				if (sn.Length < 7)
				{
					if (sender == m_btnNum1)
						sn += "1";
					if (sender == m_btnNum2)
						sn += "2";
					if (sender == m_btnNum3)
						sn += "3";
					if (sender == m_btnNum4)
						sn += "4";
					if (sender == m_btnNum5)
						sn += "5";
					if (sender == m_btnNum6)
						sn += "6";
					if (sender == m_btnNum7)
						sn += "7";
					if (sender == m_btnNum8)
						sn += "8";
					if (sender == m_btnNum9)
						sn += "9";
					if (sender == m_btnNum0)
						sn += "0";
					if (sender == m_btnNumPoint)
						sn += ".";
				}
			}
			if (!string.IsNullOrEmpty(sn))
            {
				if (m_UnitCM)
				{
					if (sn.IndexOf('.') >= 0)
						sn += "cm";
					else
						sn += "mm";
				}
				else sn += "''";
			}
			// In M2 mode m1 still holds its own suffix from the split, and the second part is
			// added back after '+'.
			if (m_Measure2)
				m2 = "+" + sn;
            else
				m1 = sn;
			m_LSDValue.Text = m1 + m2;

			if (string.IsNullOrEmpty(m_LSDValue.Text))
				m_LSDValue.Text = " ";


		}

		/// <summary>
		/// Leaves M2 mode and drops everything from '+', e.g. "12mm+3mm" becomes "12mm".
		/// </summary>
		protected void OnSelectM1(object sender, EventArgs e)
		{
			m_Measure2 = false;
			if (m_LSDValue.Text.Contains("+"))
			{
				String ss = m_LSDValue.Text;
				int nplus = ss.IndexOf("+");
				m_LSDValue.Text = ss.Substring(0, nplus);
			}
			ShowMButtons();

		}
		protected void OnSelectM2(object sender, EventArgs e)
		{
			// Toggles M2 mode. Turning it on appends '+' once and clears the overwrite warning;
			// turning it off removes the second part as OnSelectM1 does.
			m_Measure2 = !m_Measure2;
			if (m_Measure2)
			{
			
				if (!m_LSDValue.Text.Contains("+"))
				{
					m_LSDValue.Text += "+";
					
				}
				m_bOverwriteWarning = false;
			}
			else if (m_LSDValue.Text.Contains("+"))
			{
				String ss = m_LSDValue.Text;
				
				int nplus = ss.IndexOf("+");
				m_LSDValue.Text = ss.Substring(0, nplus);
			}

			ShowMButtons();
		}

		/// <summary>
		/// Exactly one toggle is highlighted with the theme accent and a border: M2 while
		/// m_Measure2 is true, otherwise M1.
		/// </summary>
		protected void ShowMButtons()
		{
			m_btnM1.BackgroundColor = Color.Transparent;
			m_btnM2.BackgroundColor = Color.Transparent;
			m_btnM1.BorderWidth = 0;
			m_btnM2.BorderWidth = 0;
			
			if (m_Measure2)
            {
				m_btnM2.SetAppThemeColor(Button.BackgroundColorProperty, (Color)Application.Current.Resources["AccentColorLight"], (Color)Application.Current.Resources["AccentColorDark"]);
				m_btnM2.BorderWidth = 2;
			}
			else
            {
				m_btnM1.SetAppThemeColor(Button.BackgroundColorProperty, (Color)Application.Current.Resources["AccentColorLight"], (Color)Application.Current.Resources["AccentColorDark"]);
				m_btnM1.BorderWidth = 2;
			}
        }

        #endregion
    }
}
