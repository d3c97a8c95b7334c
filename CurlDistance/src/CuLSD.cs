/*
 * Turns measured stone distances entered as text into single distance values, and keeps them per
 * sheet, team and turn in the shared GlobalVariables arrays. The current sheet, team and turn are
 * held in m_Sheet, m_Team and m_Turn, all 1-based. SetSelectedSheet and SetSelectedLSD must pick
 * the slot before doOK parses an entry, because doOK writes its result into that slot. Each time a
 * turn is stored, the team's total is recomputed from both of its turns. GetLSFE then compares the
 * two teams' totals, and the Get*Value methods format stored values for display.
 */
using System;

namespace CurlDistance
{
    /// <summary>
    /// Class with functions to find the Logical Stone Distance from Front Edge (LSFE)
    /// The center of a stone that is closest to the FRONT edge is determined
    /// </summary>
    public class CuLSD
    {
        /// <summary>
        /// Current turn, 1 or 2 once selected; 0 until SetSelectedLSD is called, so no stored slot
        /// is read or written before then.
        /// </summary>
        public int m_Turn;
        public bool m_NumBlockUsed;
        /// <summary>
        /// Per-sheet team names and IDs, indexed [sheet - 1, team - 1]; here they are only
        /// initialised, in the constructor.
        /// </summary>
        public string[,] aTeams = new string[GlobalVariables.MAXSHEET, 2];
        public int[,] aTeamID = new int[GlobalVariables.MAXSHEET, 2];
        public int[] aEventID = new int[GlobalVariables.MAXSHEET];
        public int[] aSessionID = new int[GlobalVariables.MAXSHEET];
        public int[] aGameID = new int[GlobalVariables.MAXSHEET];
        public bool[] aGameReady = new bool[GlobalVariables.MAXSHEET];

        /// <summary>
        /// 1-based; every access to the global arrays subtracts one, so values from 1 up to
        /// MAXSHEET are valid.
        /// </summary>
        public int m_Sheet = 1;
        public int m_Team = 1;
        public int m_Player = 1;
        /// <summary>
        /// Holds the raw entry, or the display text built by doOK, such as "1234+567 =152.3",
        /// "Error" or a trailing " Warning".
        /// </summary>
        public string m_LSD = "";
        /// <summary>
        /// The previous m_LSD, saved by SetSelectedLSD before a new slot is chosen.
        /// </summary>
        public string m_oldLSD = "";
        public bool m_UnitNumeric = true;
        public string m_Unit = "mm";


        /// <summary>
        /// Starts every sheet empty and selects sheet 1, team 1, with no turn chosen yet.
        /// </summary>
        public CuLSD()
        {
            for (int iSheet = 0; iSheet < GlobalVariables.MAXSHEET; iSheet++)
            {
                aTeams[iSheet, 0] = "";
                aTeams[iSheet, 1] = "";
                aTeamID[iSheet, 0] = 0;
                aTeamID[iSheet, 1] = 0;
                aEventID[iSheet] = 0;
                aSessionID[iSheet] = 0;
                aGameID[iSheet] = 0;
                aGameReady[iSheet] = false;
            }
            m_Sheet = 1;
            m_Team = 1;
            // Overrides the field initialiser, so a new instance records player 0 until m_Player
            // is set.
            m_Player = 0;
            m_Turn = 0;
            m_LSD = "";
            m_oldLSD = "";
        }


        /// <summary>
        /// Resets stored distances to -1 and selected players to 0 for every sheet, or only for the
        /// current sheet when doAll is false. Both teams and both turns are cleared, and the team
        /// totals become -1. The returned {-1, -1, -1} is the same triple an empty entry yields.
        /// </summary>
        public int[] ClearLSD(bool doAll = true)
        {
            int[] retLSD = { -1, -1, -1 };
            int startSheet = 0;
            int endSheet = GlobalVariables.MAXSHEET;
            // m_Sheet is 1-based, so the range [m_Sheet - 1, m_Sheet) covers just the current
            // sheet.
            if (!doAll)
            {
                startSheet = m_Sheet - 1;
                endSheet = m_Sheet;
            }
            for (int iSheet = startSheet; iSheet < endSheet; iSheet++)
            {
                for (int iT = 0; iT < 2; iT++)
                {
                    for (int iTurn = 0; iTurn < 2; iTurn++)
                    {
                        GlobalVariables.aSelectedPlayerID[iSheet, iT, iTurn] = 0;
                        GlobalVariables.aLSDValue[iSheet, iT, iTurn, 0] = retLSD[0];
                        GlobalVariables.aLSDValue[iSheet, iT, iTurn, 1] = retLSD[1];
                        GlobalVariables.aLSDValue[iSheet, iT, iTurn, 2] = retLSD[2];
                    }
                    // -1 marks a total as not yet computable; GetLSFE refuses to compare while
                    // either total is negative.
                    GlobalVariables.aLSDTotalValue[iSheet, iT] = -1;
                }
            }
            return retLSD;
        }

        /// <summary>
        /// Clears only the selected sheet, team and turn.
        /// </summary>
        public int[] ClearCurrentLSD()
        {
            // Used to clear the current end
            int[] retLSD = { -1, -1, -1 };
            // With m_Turn still 0, as after construction, nothing is cleared and only {-1, -1, -1}
            // is returned.
            if (m_Sheet > 0 && m_Team > 0 && m_Turn > 0)
            {
                GlobalVariables.aLSDValue[m_Sheet - 1, m_Team - 1, m_Turn - 1, 0] = retLSD[0];
                GlobalVariables.aLSDValue[m_Sheet - 1, m_Team - 1, m_Turn - 1, 1] = retLSD[1];
                GlobalVariables.aLSDValue[m_Sheet - 1, m_Team - 1, m_Turn - 1, 2] = retLSD[2];
                // The team total depends on this turn, so it is invalidated too.
                GlobalVariables.aLSDTotalValue[m_Sheet - 1, m_Team - 1] = -1;
            }
            return retLSD;
        }

        public void SetSelectedSheet(int sheet = 1)
        {
            // Sheets 1 to 10 are accepted, as many as the arrays hold.
            if (sheet > 0 && sheet <= GlobalVariables.MAXSHEET)
            {
                m_Sheet = sheet;
            }
        }

        /// <summary>
        /// Selects the team and turn that doOK will write to, with -1 meaning keep the current one.
        /// It records m_Player as the chosen player for that slot and returns the triple already
        /// stored there.
        /// </summary>
        public int[] SetSelectedLSD(int team = -1, int turn = -1)
        {
            int[] retLSD = { -1, -1, -1 };
            int oldTeam = m_Team;
            int oldTurn = m_Turn;
            string oldLSD = m_LSD;
            if (team == -1) team = m_Team;
            if (turn == -1) turn = m_Turn;
            m_Team = team;
            m_Turn = turn;
            // Keeps the text of the previous entry before a new one is typed for this slot.
            m_oldLSD = oldLSD;
            if (m_Sheet > 0 && m_Team > 0 && m_Turn > 0)
            {
                GlobalVariables.aSelectedPlayerID[m_Sheet - 1, m_Team - 1, m_Turn - 1] = m_Player;
                retLSD[0] = GlobalVariables.aLSDValue[m_Sheet - 1, m_Team - 1, m_Turn - 1, 0];
                retLSD[1] = GlobalVariables.aLSDValue[m_Sheet - 1, m_Team - 1, m_Turn - 1, 1];
                retLSD[2] = GlobalVariables.aLSDValue[m_Sheet - 1, m_Team - 1, m_Turn - 1, 2];
            }
            return retLSD;
        }


        /// <summary>
        /// Parses an entry and returns {distance, first reading, second reading}, where -1 marks a
        /// part not given. The entry is either "a+b", two readings from which the distance is
        /// computed, or a single reading. isCM false means the readings are in inches. bIgnore
        /// skips the too-far warning. The result is also stored in the selected slot, and the team
        /// total is updated.
        /// </summary>
        public int[] doOK(string LSD, bool isCM = true, bool bIgnore = false)
        {
            // returns LSD in mm

            const short PLAYABLE_BUFFER = 25;

            // m_LSD keeps the raw text unless a branch below replaces it; a FormatException in the
            // single-value path leaves it as typed.
            m_LSD = LSD;

            int[] returnLSD = { -1, -1, -1 };

            // remove notations for inches and 
            LSD = LSD.Replace("''", "");
            LSD = LSD.Replace("cm", "");
            LSD = LSD.Replace("mm", "");

            // An entry that is empty after stripping units stores {-1, -1, -1}, which clears the
            // slot.
            if (!String.IsNullOrEmpty(LSD))
            {
                // Check for LSD+FE format
                if (!LSD.StartsWith("+") && LSD.Contains("+"))
                {
                    // Only the first two parts are read, so "1+2+3" ignores the 3. With "123+" the
                    // second reading stays -1.
                    string[] lsdParts = LSD.Split('+');
                    string lsdValue = lsdParts[0];
                    if (!String.IsNullOrEmpty(lsdValue))
                    {
                        if (!isCM)
                        {
                            // Convert2mm returns whole millimetres with no decimal point, so the
                            // tenths handling below leaves its result unchanged.
                            lsdValue = Convert2mm(lsdValue);
                        }
                        if (lsdValue.EndsWith("."))
                        {
                            lsdValue = lsdValue + "0";
                        }
                        if (lsdValue.Contains("."))
                        {
                            // Drops the point and keeps one digit after it, giving tenths of the
                            // entered unit. For example, "12.34" gives "123", while "123" with no
                            // point also stays 123.
                            lsdValue = lsdValue.Substring(0, lsdValue.IndexOf(".")) + lsdValue.Substring(lsdValue.IndexOf(".") + 1, 1);
                        }
                        // catch cases where tenths are specified
                        if (lsdValue.StartsWith("."))
                        {
                            lsdValue = "0" + lsdValue;
                        }
                        try
                        {
                            // int.Parse is checked first so a value above short.MaxValue is mapped
                            // to gsOut instead of overflowing in short.Parse. An int-sized
                            // overflow is mapped to gsOut in its own handler.
                            if (int.Parse(lsdValue) < short.MaxValue)
                            {
                                returnLSD[1] = short.Parse(lsdValue);
                            }
                            else
                            {
                                returnLSD[1] = GlobalVariables.gsOut;
                            }
                        }
                        catch (OverflowException)
                        {
                            returnLSD[1] = GlobalVariables.gsOut;
                        }
                        catch (FormatException)
                        {
                            // An unparsable reading is kept as -1.
                            returnLSD[1] = -1;
                        }
                    }
                    string feValue = lsdParts[1];
                    if (!String.IsNullOrEmpty(feValue))
                    {
                        if (!isCM)
                        {
                            feValue = Convert2mm(feValue);
                        }
                        if (feValue.EndsWith("."))
                        {
                            feValue = feValue + "0";
                        }
                        if (feValue.Contains("."))
                        {
                            feValue = feValue.Substring(0, feValue.IndexOf(".")) + feValue.Substring(feValue.IndexOf(".") + 1, 1);
                        }
                        // catch cases where tenths are specified
                        if (feValue.StartsWith("."))
                        {
                            feValue = "0" + feValue;
                        }
                        try
                        {
                            // short.maxvalue is 32767, therefore check against this to block overflow errors
                            if (int.Parse(feValue) < short.MaxValue)
                            {
                                returnLSD[2] = short.Parse(feValue);
                            }
                            else
                            {
                                returnLSD[2] = GlobalVariables.gsOut;
                            }
                        }
                        catch (OverflowException)
                        {
                            returnLSD[2] = GlobalVariables.gsOut;
                        }
                        catch (FormatException)
                        {
                            returnLSD[2] = -1;
                        }
                    }

                    // Check for 2003 Rules
                    double fDist = GlobalVariables.gsMeasureFrom;
                    // Each reading is extended by the stone radius and the measuring correction,
                    // giving the distances from the two measuring points to the stone centre.
                    double lDist = returnLSD[1] + GlobalVariables.gsStoneRadius + GlobalVariables.gsMeasureCorrection;
                    double hDist = returnLSD[2] + GlobalVariables.gsStoneRadius + GlobalVariables.gsMeasureCorrection;

                    // Rejects readings whose summed distances are too short to meet, that reach
                    // past fDist plus gsOut, or that are at or above gsOut.
                    if ((hDist + lDist) * (hDist + lDist) < (fDist * fDist + fDist * fDist) || hDist > (fDist + GlobalVariables.gsOut) || lDist > (fDist + GlobalVariables.gsOut) || returnLSD[1] >= GlobalVariables.gsOut || returnLSD[2] >= GlobalVariables.gsOut)
                    {
                        // -2 marks an error; it is negative, so it blocks the team total.
                        returnLSD[0] = -2;  // Because Math.Round doesn't handle -1 as not a number
                        m_LSD = "Error";
                    }
                    else
                    {
                        double quadA = 2;
                        // Solves for the stone centre from its distances to two measuring points
                        // spaced by fDist, as a quadratic 2x^2 + quadB*x + quadC = 0. root takes the
                        // larger root, and centreDist is the resulting distance from the centre, in
                        // millimetres.
                        double quadB = -((hDist * hDist - lDist * lDist) / fDist) + 2 * fDist;
                        double shift = (hDist * hDist - lDist * lDist) / (2 * fDist);
                        double quadC = (shift * shift) - (hDist * hDist) + (fDist * fDist);
                        double root = (-quadB + Math.Sqrt(quadB * quadB - 4 * quadA * quadC)) / (2 * quadA);
                        // For example, if fDist were 1000 and hDist = lDist = 1000, then shift =
                        // 0, quadB = 2000 and quadC = 0, so root = 0 and centreDist = 0.
                        double centreDist = Math.Sqrt(2 * root * root - ((hDist * hDist - lDist * lDist) / fDist * root) + shift * shift);

                        // The cast truncates toward zero, so 152.39 becomes 152.
                        returnLSD[0] = (int)centreDist;
                        if (returnLSD[0] > GlobalVariables.gsOut) returnLSD[0] = GlobalVariables.gsOut;
                        // A negative square-root argument gives NaN, which is caught here as an
                        // error.
                        if (returnLSD[0] < 0 || double.IsNaN(root) || double.IsNaN(centreDist))
                        {
                            //Math.Sqrt doesn't work with negitives so returns Not a Number(NaN)
                            returnLSD[0] = -2;
                            m_LSD = "Error";
                        }
                        else
                        {
                            // For example, 1234 and 567 with a distance of 1523 give "1234+567
                            // =152.3".
                            m_LSD = string.Format("{0}+{1} ={2}.{3}", returnLSD[1], returnLSD[2], returnLSD[0] / 10, returnLSD[0] % 10);
                            int iRadius = GlobalVariables.gsStoneRadius;
                            if (iRadius == 0) iRadius = 142;
                            // With the fallback radius of 142, a distance above 162 is returned
                            // negated. A negated value cannot count towards the team total until
                            // the entry is accepted with bIgnore.
                            if (!bIgnore && returnLSD[0] > (iRadius + 20))
                            {
                                // return lsd value as negitive to flag block check
                                returnLSD[0] = -returnLSD[0];
                                m_LSD = m_LSD + " Warning";
                            }
                        }
                    }
                }
                else
                {
                    // check for unit measurement
                    if (!isCM)
                    {
                        // Inches become whole millimetres; a centimetre entry keeps its point and
                        // becomes tenths below.
                        LSD = Convert2mm(LSD);
                    }

                    // not addition of LSD and FE, therefore single LSD sent
                    if (LSD.EndsWith("."))
                    {
                        LSD = LSD + "0";
                    }
                    if (LSD.Contains("."))
                    {
                        LSD = LSD.Substring(0, LSD.IndexOf(".")) + LSD.Substring(LSD.IndexOf(".") + 1, 1);
                    }
                    // catch cases where tenths are specified
                    if (LSD.StartsWith("."))
                    {
                        LSD = "0" + LSD;
                    }
                    try
                    {
                        if (int.Parse(LSD) < short.MaxValue)
                        {
                            returnLSD[1] = short.Parse(LSD);
                            // A single reading exactly equal to gsOut is stored as gsOut in both
                            // the distance and the reading.
                            if (returnLSD[1] == GlobalVariables.gsOut)
                            {
                                returnLSD[0] = GlobalVariables.gsOut;
                                returnLSD[1] = GlobalVariables.gsOut;
                                m_LSD = "199.6";
                            }
                            else if ((GlobalVariables.gsRules > 2014) && (returnLSD[1] <= (GlobalVariables.gsOut - GlobalVariables.gsStoneRadius - GlobalVariables.gsMeasureCorrection - PLAYABLE_BUFFER) && returnLSD[1] != GlobalVariables.gsOut))
                            {
                                // Only under rules later than 2014, and only if the reading leaves
                                // room for the radius, correction and PLAYABLE_BUFFER below gsOut.
                                // The distance is then the reading plus the radius and the
                                // correction.
                                returnLSD[0] = returnLSD[1] + GlobalVariables.gsStoneRadius + GlobalVariables.gsMeasureCorrection;
                                if (returnLSD[0] < 0)
                                {
                                    // Can only happen when the reading is negative enough to
                                    // outweigh the radius and correction.
                                    returnLSD[0] = -99;
                                    m_LSD = LSD + "+radius-laser = error";
                                }
                                else
                                {
                                    m_LSD = string.Format("{0}+radius ={1}.{2}", LSD, returnLSD[0] / 10, returnLSD[0] % 10);
                                }
                            }
                            else
                            {
                                // Under earlier rules, or for a reading too large to be playable,
                                // the distance becomes gsOut and the reading is stored negated.
                                returnLSD[0] = GlobalVariables.gsOut;
                                returnLSD[1] = -GlobalVariables.gsOut;
                                m_LSD = "199.6";
                            }
                        }
                        else
                        {
                            returnLSD[0] = GlobalVariables.gsOut;
                            returnLSD[1] = -GlobalVariables.gsOut;
                            m_LSD = "199.6";
                        }
                    }
                    catch (OverflowException)
                    {
                        returnLSD[0] = GlobalVariables.gsOut;
                        returnLSD[1] = -GlobalVariables.gsOut;
                        m_LSD = "199.6";
                    }
                    catch (FormatException)
                    {
                        // Unlike the other out cases, m_LSD is left as the typed text.
                        returnLSD[0] = GlobalVariables.gsOut;
                        returnLSD[1] = -GlobalVariables.gsOut;
                    }

                }
            }

            // Store the value in the global variable
            if (m_Sheet > 0 && m_Team > 0 && m_Turn > 0)
            {
                // The slot is written only when sheet, team and turn are all selected; otherwise
                // the result is just returned.
                GlobalVariables.aLSDValue[m_Sheet - 1, m_Team - 1, m_Turn - 1, 0] = returnLSD[0];
                GlobalVariables.aLSDValue[m_Sheet - 1, m_Team - 1, m_Turn - 1, 1] = returnLSD[1];
                GlobalVariables.aLSDValue[m_Sheet - 1, m_Team - 1, m_Turn - 1, 2] = returnLSD[2];


                // check if scoring can be calculated
                if (GlobalVariables.aLSDValue[m_Sheet - 1, m_Team - 1, 0, 0] >= 0 && GlobalVariables.aLSDValue[m_Sheet - 1, m_Team - 1, 1, 0] >= 0)
                {
                    // The total is the sum of both turns' distances, computed only once both are
                    // non-negative. An error, a warning or an empty turn leaves it at -1.
                    GlobalVariables.aLSDTotalValue[m_Sheet - 1, m_Team - 1] = (GlobalVariables.aLSDValue[m_Sheet - 1, m_Team - 1, 0, 0] + GlobalVariables.aLSDValue[m_Sheet - 1, m_Team - 1, 1, 0]);
                }
                else
                {
                    GlobalVariables.aLSDTotalValue[m_Sheet - 1, m_Team - 1] = -1;
                }
            }

            return returnLSD;
        }

        /// <summary>
        /// Converts inches to whole millimetres. For example, "2.5" gives 2*25.4 + 5/10*25.4 =
        /// 63.5, formatted as "64". An unreadable or too long number is handed back unread, so
        /// that doOK treats it as it treats one in centimetres.
        /// </summary>
        private string Convert2mm(string lsd)
        {
            // Inches are converted with 25.4 mm per inch, and the fraction digits are scaled by
            // their count. For example, "2.25" gives 50.8 + 25/100*25.4 = 57.15, formatted as
            // "57".
            double convert = 0.0;
            double fraction = 0.0;
            // special case as seems to bark at this
            if (lsd.EndsWith("."))
            {
                lsd = lsd + "0";
            }

            // a fraction without the whole inch, as doOK takes tenths of a centimetre
            if (lsd.StartsWith("."))
            {
                lsd = "0" + lsd;
            }

            // More than two parts, such as "1.2.3", still use only the first two.
            string[] values = lsd.Split('.');
            // A second part that is empty or unparsable skips conversion for it; "1..2" falls
            // through and returns "0".
            if (values.Length >= 2 && !String.IsNullOrEmpty(values[1]))
            {
                try
                {
                    // The sign belongs only to the whole inches, since the fraction is always
                    // added.
                    convert = int.Parse(values[0]) * 25.4;
                    fraction = int.Parse(values[1]);
                    convert = convert + ((fraction / Math.Pow(10, values[1].Length) * 25.4));
                }
                catch (Exception)
                {
                    return lsd;
                }
            }
            // A whole number of inches, such as "3", gives 76.2 and is formatted as "76".
            if (values.Length == 1)
            {
                string convertFrom = values[0];
                try
                {
                    convert = int.Parse(convertFrom) * 25.4;
                }
                catch (Exception)
                {
                    return lsd;
                }
            }
            // Rounds to whole millimetres with no decimal point.
            return String.Format("{0:0}", convert);
        }

        /// <summary>
        /// turn 0 returns the team total for the current sheet, and turns 1 and 2 return that
        /// turn's distance. team must be 1 or 2, otherwise "" is returned.
        /// </summary>
        public string GetStringValue(int team, int turn, bool isCM = true)
        {
            int iValue = 0;
            if (team < 1 || team > 2 || turn < 0 || turn > 2) return "";
            if (turn == 0)
            {
                iValue = GlobalVariables.aLSDTotalValue[m_Sheet - 1, team - 1];
            }
            else
            {
                iValue = GlobalVariables.aLSDValue[m_Sheet - 1, team - 1, turn - 1, 0];
            }
            return GetFormattedValue(iValue, isCM);
        }

        public string GetFormattedValue(int lsd, bool isCM = true)
        {
            // Any negative value gives "", so unset (-1), error (-2) and warning (negated) values
            // all show blank.
            if (lsd >= 0)
            {
                // value stored as 10mm
                if (isCM)
                {
                    // Splits the stored whole number into tenths, so 1523 gives "152.3cm".
                    return String.Format("{0}.{1}cm", lsd / 10, lsd % 10);
                }
                else
                {
                    // Stored millimetres become inches: lsd*10/254 equals lsd/10/25.4,
                    // so 254 gives 10.00''.
                    return String.Format("{0:0.00}''", (lsd * 10) / 254.0);
                }
            }
            return "";
        }

        /// <summary>
        /// True only when the given team has the strictly lower total on the current sheet. team
        /// must be 1 or 2; any other value returns false.
        /// </summary>
        public bool GetLSFE(int team)
        {
            if (GlobalVariables.aLSDTotalValue[m_Sheet - 1, 0] < 0 || GlobalVariables.aLSDTotalValue[m_Sheet - 1, 1] < 0)
            {
                // someone hasn't selected an LSD so cannot calculate LSFE
                return false;
            }
            // A lower total means the stone is closer, so that team wins the comparison.
            if (team == 1 && GlobalVariables.aLSDTotalValue[m_Sheet - 1, 0] < GlobalVariables.aLSDTotalValue[m_Sheet - 1, 1])
            {
                return true;
            }
            else if (team == 2 && GlobalVariables.aLSDTotalValue[m_Sheet - 1, 0] > GlobalVariables.aLSDTotalValue[m_Sheet - 1, 1])
            {
                return true;
            }
            else if (GlobalVariables.aLSDTotalValue[m_Sheet - 1, 0] == GlobalVariables.aLSDTotalValue[m_Sheet - 1, 1])
            {
                // if tie take lowest LSD
                int lowest1 = Math.Min(GlobalVariables.aLSDValue[m_Sheet - 1, 0, 0, 0], GlobalVariables.aLSDValue[m_Sheet - 1, 0, 1, 0]);
                int lowest2 = Math.Min(GlobalVariables.aLSDValue[m_Sheet - 1, 1, 0, 0], GlobalVariables.aLSDValue[m_Sheet - 1, 1, 1, 0]);
                // The tie is broken by each team's better single turn. For example, totals 300 and
                // 300 with turns 100 and 200 against 150 and 150 give 100 < 150, so team 1 wins.
                if (team == 1 && lowest1 < lowest2)
                {
                    return true;
                }
                else if (team == 2 && lowest1 > lowest2)
                {
                    return true;
                }
            }
            // Equal totals with equal best turns return false for both teams.
            return false;
        }
    }
}
