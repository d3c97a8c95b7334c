/*
 * Holds one curling sheet's display data: its letter, the team colours and the two value strings.
 * It turns per-sheet measurements stored in shared GlobalVariables arrays into display text.
 * GetStringValue formats a team's total in either unit mode and, through GetLSFE, puts the stone
 * glyph in front for the team with the smaller total. The four LSFE colour properties show the
 * team colours only while Value1 or Value2 contains that same glyph, and show white or black
 * otherwise.
 */
using System;
using Xamarin.Forms;
using System.Globalization;

namespace CurlDistance.Models
{
    public class Sheet
    {
        /// <summary>
        /// Store key, which the data store builds as SheetID followed by a new GUID; this is
        /// separate from SheetID.
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// One-based sheet number, so array lookups use SheetID - 1; values outside 1..MAXSHEET
        /// make the value methods return false or "".
        /// </summary>
        public int SheetID { get; set; }
        public string SheetLetter { get; set; }
        public Color RedColourBackground { get; set; }
        public Color RedColourText { get; set; }
        public Color YellowColourBackground { get; set; }
        public Color YellowColourText { get; set; }
        public string Value1 { get; set; }
        public string Value2 { get; set; }
        /// <summary>
        /// Parses the hex string gsLSFESign as a Unicode code point and returns that character; a
        /// non-hex setting makes int.Parse throw.
        /// </summary>
        public string getStone()
        {
            return char.ConvertFromUtf32(int.Parse(GlobalVariables.gsLSFESign, System.Globalization.NumberStyles.HexNumber));
        }

        public Color RedColourLSFEBackground
        {
            get
            {
                // Value1 must not be null here, because string.Contains on a null instance throws;
                // the data stores set it to "".
                if (!Value1.Contains(getStone()))
                    return Color.White;
                else
                    return RedColourBackground;
            }
        }
        public Color RedColourLSFEText
        {
            get
            {
                if (!Value1.Contains(getStone()))
                    return Color.Black;
                else
                    return RedColourText;
            }
        }
        public Color YellowColourLSFEBackground
        {
            get
            {
                if (!Value2.Contains(getStone()))
                    return Color.White;
                else
                    return YellowColourBackground;
            }
        }
        public Color YellowColourLSFEText
        {
            get
            {
                if (!Value2.Contains(getStone()))
                    return Color.Black;
                else
                    return YellowColourText;
            }
        }

        /// <summary>
        /// Team 1 wins when its total is strictly smaller and team 2 when its total is strictly
        /// larger; a negative total on either side means no result. On a tie, each team's smaller
        /// value from its first two turns decides. Equal values on both sides return false for both
        /// teams.
        /// </summary>
        public bool GetLSFE(int team)
        {
            if (SheetID < 1 || SheetID > GlobalVariables.MAXSHEET || team < 1 || team > 2) return false;
            if (GlobalVariables.aLSDTotalValue[SheetID-1, 0] < 0 || GlobalVariables.aLSDTotalValue[SheetID - 1, 1] < 0) return false;
            if (team == 1 && GlobalVariables.aLSDTotalValue[SheetID-1, 0] < GlobalVariables.aLSDTotalValue[SheetID - 1, 1]) return true;
            if (team == 2 && GlobalVariables.aLSDTotalValue[SheetID - 1, 0] > GlobalVariables.aLSDTotalValue[SheetID - 1, 1]) return true;
            if (GlobalVariables.aLSDTotalValue[SheetID - 1, 0] == GlobalVariables.aLSDTotalValue[SheetID - 1, 1])
            {
                int nVal1 = Math.Min(GlobalVariables.aLSDValue[SheetID - 1, 0, 0,0], GlobalVariables.aLSDValue[SheetID - 1, 0, 1,0]);
                int nVal2 = Math.Min(GlobalVariables.aLSDValue[SheetID - 1, 1, 0,0], GlobalVariables.aLSDValue[SheetID - 1, 1, 1,0]);
                if (team == 1 && nVal1 < nVal2) return true;
                if (team == 2 && nVal1 > nVal2) return true;
            }
            return false;
        }
        public string GetStringValue( int team, bool bDoLSFE = true)
        {
            string strRet = "";
            int nVal = 0;
            if (SheetID < 1 || SheetID > GlobalVariables.MAXSHEET || team < 1 || team > 2) return "";
            // team - 1 selects the column, so team 1 reads index 0 and team 2 reads index 1.
            nVal = GlobalVariables.aLSDTotalValue[SheetID-1, team - 1];
            if (nVal < 0) return "";
            if (GlobalVariables.gbUnitCM)
            {
                // Integer split into tenths: 254 gives "25.4" and 7 gives "0.7". The earlier check
                // for negatives keeps nVal % 10 from producing a minus sign.
                strRet = string.Format("{0}.{1}", nVal / 10, nVal % 10);
            }
            else
            {
                // Divides by 25.4: 254 gives "10.00''", with two apostrophes as the unit mark.
                strRet = string.Format("{0:0.00}''", nVal * 10.0 / 254.0);
            }
            return ((bDoLSFE && GetLSFE(team)) ? getStone()+" " : "") + strRet;
        }
        /// <summary>
        /// turn is not range-checked, so the caller must pass 1 or 2 or higher within the array
        /// bounds, or the lookup throws.
        /// </summary>
        public string GetSingleValue(int team, int turn)
        {
            string strRet = "";
            int nVal = 0;
            if (SheetID < 1 || SheetID > GlobalVariables.MAXSHEET || team < 1 || team > 2) return "";
            nVal = GlobalVariables.aLSDValue[SheetID - 1, team - 1, turn - 1, 0];
            if (nVal < 0)  return "";
            if (GlobalVariables.gbUnitCM)
            {
                strRet = string.Format("{0}.{1}", nVal / 10, nVal % 10);
            }
            else
            {
                // Same conversion as GetStringValue but without the unit suffix, for example 127
                // gives "5.00".
                strRet = string.Format("{0:0.00}", nVal*10.0/254.0);
            }
            return strRet;
        }
    }
}
