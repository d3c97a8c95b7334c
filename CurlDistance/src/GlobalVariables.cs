/*
 * Holds application-wide settings and per-sheet arrays as static fields, so all code reads and
 * writes one shared copy without creating an instance.
 */
using Xamarin.Forms;

namespace CurlDistance
{
    public class GlobalVariables
    {
        // Constructor
        public GlobalVariables()
        {
        }

        /// <summary>
        /// Fixes the first dimension of each per-sheet array, so valid sheet indexes run from 0 to
        /// 9.
        /// </summary>
        public const int MAXSHEET = 10;
        public static int[,,] aSelectedPlayerID = new int[MAXSHEET, 2, 2];
        public static int[,,,] aLSDValue = new int[MAXSHEET, 2, 2, 3];
        public static int[,] aLSDTotalValue = new int[MAXSHEET, 2];

        public static int gsRules = 2015;
        public static int gsOut = 1996;
        public static int gsStoneRadius = 142;
        public static int gsMeasureCorrection = 0;
        public static int gsMeasureFrom = 610;
        public static int gsFirstLetter = 1;
        public static int gsNumberOfSheets = 6;
        public static int gsCurrentSheet = 0;
        public static int gsCurrent = 0;
        public static Color[,] aSheetColors = new Color[MAXSHEET, 2];
        public static string[] aSheetLetter = new string[MAXSHEET];

        public static bool gbFirstUse = true;
        public static bool gbUnitCM = true;

        public static string gsLSFESign = "1F600";

        public static bool gbRememberCurrent = false;
        /// <summary>
        /// Stored as the enum name, so the default is the string "Dark", not a numeric value.
        /// </summary>
        public static string gsCurrentTheme = OSAppTheme.Dark.ToString();
    }
}
