/*
 * Unit tests for CuLSD's measuring rules. Each test feeds readings to one sheet through doOK and
 * checks the returned arrays, the m_LSD text, the stored totals in GlobalVariables and the GetLSFE
 * decision. Sheet builds each test's CuLSD and selects its first stone. Stones then enters a
 * reading for all four stones in order.
 */
using Xunit;

namespace CurlDistance.Tests
{
	/// <summary>
	/// The rules under the measuring jobs, in CuLSD: each reading is in mm, each result in mm.
	/// </summary>
	public class CuLSDTests
	{
		static CuLSD Sheet()
		{
			// Reset comes first because tests here change static GlobalVariables, such as
			// gsMeasureCorrection.
			Phone.Reset();
			var lsd = new CuLSD();
			lsd.SetSelectedLSD(1, 1);
			return lsd;
		}

		/// <summary>
		/// Enters one reading for each stone: red CW, red CCW, yellow CW, yellow CCW.
		/// </summary>
		static void Stones(CuLSD lsd, params string[] readings)
		{
			for (int stone = 0; stone < 4; stone++)
			{
				// The stone index maps to the two arguments as 0 to (1, 1), 1 to (1, 2), 2 to (2,
				// 1) and 3 to (2, 2).
				lsd.SetSelectedLSD(stone / 2 + 1, stone % 2 + 1);
				lsd.doOK(readings[stone]);
			}
		}

		[Fact]
		public void ReadingsBeyondTheHouseOrUnreadableCountAsOut()
		{
			var lsd = Sheet();
			Assert.Equal(new[] { 1996, -1996, -1 }, lsd.doOK("1830mm"));
			Assert.Equal(new[] { 1829 + 142, 1829, -1 }, lsd.doOK("1829mm"));
			Assert.Equal(new[] { 1996, -1996, -1 }, lsd.doOK("40000"));
			Assert.Equal(new[] { 1996, -1996, -1 }, lsd.doOK("99999999999"));
			Assert.Equal(new[] { 1996, -1996, -1 }, lsd.doOK("1..2"));
		}

		[Fact]
		public void DoubleReadingFarFromThePinIsFlaggedUntilIgnored()
		{
			var lsd = Sheet();
			Assert.Equal(new[] { -184, 610, 610 }, lsd.doOK("610+610"));
			Assert.EndsWith("Warning", lsd.m_LSD);
			Assert.Equal(-1, GlobalVariables.aLSDTotalValue[0, 0]);
			Assert.Equal(new[] { 184, 610, 610 }, lsd.doOK("610+610", true, true));
			Assert.Equal(new[] { -2, 50, 60 }, lsd.doOK("50+60"));
		}

		[Fact]
		public void LaserCorrectionBelowTheRadiusGivesTheNegativeError()
		{
			var lsd = Sheet();
			GlobalVariables.gsMeasureCorrection = -200;
			Assert.Equal(-99, lsd.doOK("10")[0]);
			// With a correction of -200, the reading 150 is expected back as 150 + 142 - 200 = 92.
			Assert.Equal(new[] { 150 + 142 - 200, 150, -1 }, lsd.doOK("150"));
		}

		[Fact]
		public void InchesAreConvertedToWholeMillimetres()
		{
			var lsd = Sheet();
			Assert.Equal(new[] { 254 + 142, 254, -1 }, lsd.doOK("10''", false));
			Assert.Equal(new[] { 64 + 142, 64, -1 }, lsd.doOK("2.5''", false));
			Assert.Equal("15.59''", lsd.GetFormattedValue(396, false));
		}

		[Fact]
		public void EqualTotalsAreDecidedByTheBetterStone()
		{
			var lsd = Sheet();
			// Red's 100 and 300 and yellow's 200 and 200 both add to 400. The test expects sheet 1
			// to get the decision, since it holds the lower single stone.
			Stones(lsd, "100", "300", "200", "200");
			Assert.True(lsd.GetLSFE(1));
			Assert.False(lsd.GetLSFE(2));

			Stones(lsd, "200", "200", "200", "200");
			Assert.False(lsd.GetLSFE(1));
			Assert.False(lsd.GetLSFE(2));
		}
	}
}
