// The increment rules of StringUtil that detail and grid numbers step by, and the colour conversions of the pick outlines.
using System;
using System.Linq;
using RalveZo.Bento.RenumberViews.Utilities;
using RalveZo.Common.Utils;
using Xunit;

namespace Bento.Tests
{
    public class StringUtilTests
    {
        /// <summary>
        /// Only the last run of letters or digits steps, and it keeps its width. "0004" becomes
        /// "0005" and "009" carries to "010". "99" grows to "100" when the carry leaves the run.
        /// Lower-case "z" rolls to "aa". Characters after the run, as in "prefix-zz-!@#$", stay as
        /// they are.
        /// </summary>
        [Theory]
        [InlineData("0", "1")]
        [InlineData("0004", "0005")]
        [InlineData("009", "010")]
        [InlineData("99", "100")]
        [InlineData("A001", "A002")]
        [InlineData("12060AB", "12060AC")]
        [InlineData("y", "z")]
        [InlineData("z", "aa")]
        [InlineData("A1a1a1A1-z", "A1a1a1A1-aa")]
        [InlineData("A-009", "A-010")]
        [InlineData("prefix-zz-!@#$", "prefix-aaa-!@#$")]
        public void IncrementAlphanumString_Steps(string value, string expected) =>
            Assert.Equal(expected, StringUtil.IncrementAlphanumString(value));

        /// <summary>
        /// Letters count like spreadsheet columns, with no zero digit. "Z" becomes "AA", and "AAZZ"
        /// carries through both Z's to "ABAA".
        /// </summary>
        [Theory]
        [InlineData("A", "B")]
        [InlineData("Z", "AA")]
        [InlineData("AA", "AB")]
        [InlineData("AAZZ", "ABAA")]
        [InlineData("ZZ", "AAA")]
        public void IncrementStringOfCapitalLetters_Steps(string value, string expected) =>
            Assert.Equal(expected, StringUtil.IncrementStringOfCapitalLetters(value));

        [Fact]
        public void Increment_WithoutItsCharactersThrows()
        {
            // The capital-letter version rejects lower-case input instead of stepping it.
            Assert.Throws<ArgumentException>(() => StringUtil.IncrementStringOfCapitalLetters("a"));
            // A string with no letter or digit has nothing to step, so it throws.
            Assert.Throws<ArgumentException>(() => StringUtil.IncrementAlphanumString("!@#$%^&*()_-"));
        }

        /// <summary>
        /// "é" counts as false while "x" counts as true, so accented letters are not treated as
        /// alphanumeric. Null and empty input give false without throwing.
        /// </summary>
        [Theory]
        [InlineData("-7-", true)]
        [InlineData("x", true)]
        [InlineData("!@# ", false)]
        [InlineData("é", false)]
        [InlineData("", false)]
        [InlineData(null, false)]
        public void DoesStringHaveAnyAlphanumChars_Cases(string value, bool expected) =>
            Assert.Equal(expected, StringUtil.DoesStringHaveAnyAlphanumChars(value));
    }

    public class ColorConversionTests
    {
        /// <summary>
        /// Hue is in degrees, saturation and lightness in percent, and the result channels run from
        /// 0 to 255. At 39° the green channel is 0.65 × 255 = 165.75, and it is expected as 166, so
        /// values are rounded. Lightness 100 gives white and lightness 0 gives black, whatever the
        /// hue. Saturation 0 at lightness 50 gives 127.5, rounded to grey 128.
        /// </summary>
        [Theory]
        [InlineData(0, 100, 50, 255, 0, 0)]
        [InlineData(39, 100, 50, 255, 166, 0)]
        [InlineData(60, 100, 50, 255, 255, 0)]
        [InlineData(120, 100, 50, 0, 255, 0)]
        [InlineData(240, 100, 50, 0, 0, 255)]
        [InlineData(300, 100, 50, 255, 0, 255)]
        [InlineData(28.7, 54.2, 100, 255, 255, 255)]
        [InlineData(300, 78, 0, 0, 0, 0)]
        [InlineData(0, 0, 50, 128, 128, 128)]
        public void ConvertHSLtoRGB_Cases(double h, double s, double l, int r, int g, int b)
        {
            var c = StaticRefs.convertHSLtoRGB(h, s, l);
            Assert.Equal((r, g, b), ((int)c.Red, (int)c.Green, (int)c.Blue));
        }

        [Theory]
        [InlineData(0, 100, 50)]
        [InlineData(39, 100, 50)]
        [InlineData(200, 60, 40)]
        [InlineData(330, 80, 70)]
        public void ConvertRGBtoHSL_InvertsConvertHSLtoRGB(double h, double s, double l)
        {
            // Whole-number channels lose precision, so the round trip is only required to land
            // within one unit of each input.
            StaticRefs.convertRGBtoHSL(StaticRefs.convertHSLtoRGB(h, s, l), out double h2, out double s2, out double l2);
            Assert.InRange(h2, h - 1, h + 1);
            Assert.InRange(s2, s - 1, s + 1);
            Assert.InRange(l2, l - 1, l + 1);
        }

        [Theory]
        [InlineData(2)]
        [InlineData(5)]
        [InlineData(100)]
        public void GenerateRainbowColors_HuesRiseStrictly(int count)
        {
            var hues = StaticRefs.generateRainbowColors(count).Select(c =>
            {
                StaticRefs.convertRGBtoHSL(c, out double hue, out _, out _);
                // A hue of 360 is the same colour as 0, so it is folded to 0. A red at the end of
                // the list would then break the rising order.
                return hue >= 360 ? 0 : hue;
            }).ToList();
            Assert.Equal(count, hues.Count);
            // Zip pairs each hue with the one before it, giving count − 1 pairs. Every pair must
            // rise, so no two colours share a hue.
            Assert.All(hues.Skip(1).Zip(hues, (next, prev) => next > prev), Assert.True);
        }
    }
}
