// Stand-in for the Revit API (Autodesk.Revit.DB): unit systems, format options and formatting/parsing of lengths in feet, fractional inches and feet-fractional-inches.
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Autodesk.Revit.DB
{
    public enum UnitSystem { Metric, Imperial }
    public enum AllowedValues { All, Positive, NonNegative }

    public static class UnitTypeId
    {
        public static ForgeTypeId FractionalInches { get; } = new ForgeTypeId("autodesk.unit.unit:fractionalInches");
        public static ForgeTypeId FeetFractionalInches { get; } = new ForgeTypeId("autodesk.unit.unit:feetFractionalInches");
        public static ForgeTypeId Millimeters { get; } = new ForgeTypeId("autodesk.unit.unit:millimeters");
    }

    /// <summary>
    /// How a value is shown. Accuracy is the rounding step in the unit's leading display unit: inches for
    /// fractional inches (1/16 = 1/16"), feet for feet-fractional-inches (1/192 = 1/16").
    /// </summary>
    public class FormatOptions
    {
        private ForgeTypeId unitTypeId;

        public FormatOptions() { UseDefault = true; }
        public FormatOptions(ForgeTypeId unitTypeId, double accuracy) { this.unitTypeId = unitTypeId; Accuracy = accuracy; }

        public bool UseDefault { get; set; }
        public double Accuracy { get; set; }
        public ForgeTypeId GetUnitTypeId() => unitTypeId;
        public void SetUnitTypeId(ForgeTypeId unitTypeId) { this.unitTypeId = unitTypeId; }
        internal FormatOptions Copy() => (FormatOptions)MemberwiseClone();
    }

    public class FormatValueOptions
    {
        private FormatOptions options = new FormatOptions();
        public FormatOptions GetFormatOptions() => options.Copy();
        public void SetFormatOptions(FormatOptions formatOptions) { options = formatOptions.Copy(); }
    }

    public class ValueParsingOptions
    {
        private FormatOptions options = new FormatOptions();
        public FormatOptions GetFormatOptions() => options.Copy();
        public void SetFormatOptions(FormatOptions formatOptions) { options = formatOptions.Copy(); }
        public AllowedValues AllowedValues { get; set; } = AllowedValues.All;
    }

    /// <summary>A unit system's defaults: lengths in feet-fractional-inches to 1/256" (imperial) or whole millimetres (metric).</summary>
    public class Units
    {
        public Units(UnitSystem unitSystem) { UnitSystem = unitSystem; }
        public UnitSystem UnitSystem { get; }

        public FormatOptions GetFormatOptions(ForgeTypeId specTypeId)
        {
            // Revit gives format options for any valid spec. This stub throws
            // NotSupportedException for every spec other than length.
            if (specTypeId != SpecTypeId.Length) throw new NotSupportedException("Units.GetFormatOptions: only lengths are formatted by the stand-in.");
            return UnitSystem == UnitSystem.Imperial ? new FormatOptions(UnitTypeId.FeetFractionalInches, 1.0 / 3072) : new FormatOptions(UnitTypeId.Millimeters, 1);
        }
    }

    /// <summary>Formats and parses lengths (internal value in feet).</summary>
    public static class UnitFormatUtils
    {
        public static string Format(Units units, ForgeTypeId specTypeId, double value, bool forEditing) => Format(units, specTypeId, value, forEditing, null);

        public static string Format(Units units, ForgeTypeId specTypeId, double value, bool forEditing, FormatValueOptions options)
        {
            // The forEditing argument is ignored here, whereas Revit uses it to choose a string
            // for editing rather than one for display. Only lengths are handled, and only in
            // fractional inches, feet-fractional-inches or millimetres. Revit formats every spec
            // and unit, where this stub throws NotSupportedException.
            var fo = Effective(units, specTypeId, options?.GetFormatOptions());
            var unit = fo.GetUnitTypeId();
            if (unit == UnitTypeId.FractionalInches) return FeetInches(value * 12, fo.Accuracy, false);
            if (unit == UnitTypeId.FeetFractionalInches) return FeetInches(value * 12, fo.Accuracy * 12, true);
            if (unit == UnitTypeId.Millimeters) return Decimal(value * 304.8, fo.Accuracy);
            throw new NotSupportedException("UnitFormatUtils.Format: unit " + unit + " is not formatted by the stand-in.");
        }

        public static bool TryParse(Units units, ForgeTypeId specTypeId, string stringToParse, out double value) => TryParse(units, specTypeId, stringToParse, null, out value);

        /// <summary>
        /// Reads feet and inches written as 1' 6", 1'-6 1/2", 6 1/2", 3/4", 1.5' or 18 in, or a bare number in
        /// the format's unit (feet for the feet-inch forms, inches for fractional inches).
        /// </summary>
        public static bool TryParse(Units units, ForgeTypeId specTypeId, string stringToParse, ValueParsingOptions valueParsingOptions, out double value)
        {
            value = 0;
            if (stringToParse == null) return false;
            var fo = Effective(units, specTypeId, valueParsingOptions?.GetFormatOptions());
            var s = stringToParse.Trim();
            bool negative = s.StartsWith("-");
            if (negative) s = s.Substring(1).Trim();
            const string num = @"(\d+(?:\.\d*)?|\.\d+|\d+\s+\d+/\d+|\d+/\d+)";
            var m = Regex.Match(s, "^(?:" + num + @"\s*(?:'|ft))?\s*-?\s*(?:" + num + @"\s*(""|in)?)?$");
            if (s.Length == 0 || !m.Success || (!m.Groups[1].Success && !m.Groups[2].Success)) return false;
            double feet = m.Groups[1].Success ? Number(m.Groups[1].Value) : 0;
            double rest = m.Groups[2].Success ? Number(m.Groups[2].Value) : 0;
            if (double.IsNaN(feet) || double.IsNaN(rest)) return false;
            var unit = fo.GetUnitTypeId();
            double restFeet;
            if (m.Groups[1].Success || m.Groups[3].Success || unit == UnitTypeId.FractionalInches) restFeet = rest / 12;
            else if (unit == UnitTypeId.Millimeters) restFeet = rest / 304.8;
            else restFeet = rest;
            value = (negative ? -1 : 1) * (feet + restFeet);
            var allowed = valueParsingOptions?.AllowedValues ?? AllowedValues.All;
            if ((allowed == AllowedValues.NonNegative && value < 0) || (allowed == AllowedValues.Positive && value <= 0)) { value = 0; return false; }
            return true;
        }

        private static FormatOptions Effective(Units units, ForgeTypeId specTypeId, FormatOptions given)
        {
            if (specTypeId != SpecTypeId.Length) throw new NotSupportedException("UnitFormatUtils: only lengths are formatted and parsed by the stand-in.");
            return given == null || given.UseDefault ? units.GetFormatOptions(specTypeId) : given;
        }

        private static double Number(string text)
        {
            var parts = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            double total = 0;
            foreach (var part in parts)
            {
                var f = part.Split('/');
                if (f.Length == 2)
                {
                    double d = double.Parse(f[1], CultureInfo.InvariantCulture);
                    if (d == 0) return double.NaN;
                    total += double.Parse(f[0], CultureInfo.InvariantCulture) / d;
                }
                else total += double.Parse(part, CultureInfo.InvariantCulture);
            }
            return total;
        }

        /// <summary>
        /// Inches rounded to the step (in inches) and written with a reduced fraction of at most 1/256:
        /// 1 51/256" or 3/4" alone, or 1' - 6 1/2" and 0' - 0 1/2" with feet.
        /// </summary>
        private static string FeetInches(double inches, double step, bool withFeet)
        {
            if (step <= 0) step = 1.0 / 256;
            double rounded = Math.Round(Math.Abs(inches) / step, MidpointRounding.AwayFromZero) * step;
            long den = 1;
            while (den < 256 && Math.Abs(rounded * den - Math.Round(rounded * den)) > 1e-6) den *= 2;
            long total = (long)Math.Round(rounded * den);
            string sign = inches < 0 && total > 0 ? "-" : "";
            long feet = withFeet ? total / (12 * den) : 0;
            total -= feet * 12 * den;
            long whole = total / den, num = total % den;
            long g = Gcd(num, den);
            string text = num == 0 ? whole.ToString() : (whole > 0 || withFeet ? whole + " " : "") + (num / g) + "/" + (den / g);
            return sign + (withFeet ? feet + "' - " : "") + text + "\"";
        }

        private static long Gcd(long a, long b) => b == 0 ? a : Gcd(b, a % b);

        private static string Decimal(double value, double accuracy)
        {
            double step = accuracy > 0 ? accuracy : 1;
            double rounded = Math.Round(value / step, MidpointRounding.AwayFromZero) * step;
            int decimals = Math.Max(0, (int)Math.Ceiling(-Math.Log10(step) - 1e-9));
            return rounded.ToString("F" + decimals, CultureInfo.InvariantCulture);
        }
    }
}
