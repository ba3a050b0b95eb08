using Autodesk.Revit.DB;

namespace RalveZo.Revit
{
    /// <summary>
    /// Utilities for changing units
    /// </summary>
    public static class UnitUtil
    {
        /// <summary>
        /// Shared unit sets for formatting and parsing; values in and out are in internal feet.
        /// </summary>
        private static Units imperialUnits = new Units(UnitSystem.Imperial);
        private static Units metricUnits = new Units(UnitSystem.Metric);

        /// <summary>
        /// Size is in feet; precision is the rounding step in the same internal units passed to
        /// Accuracy.
        /// </summary>
        public static string FormatFractionalInches(double size, double precision = (1 / 256.0))
        {
            // setup the options
            FormatValueOptions fvo = new FormatValueOptions();
            FormatOptions fo = fvo.GetFormatOptions();
            fo.UseDefault = false;
            fo.Accuracy = precision;
            fo.SetUnitTypeId(UnitTypeId.FractionalInches);
            fvo.SetFormatOptions(fo);

            return UnitFormatUtils.Format(imperialUnits, SpecTypeId.Length, size, true, fvo);
        }

        public static string FormatFractionalFeetInches(double size, double precision = (1 / 16.0))
        {
            // setup the options
            FormatValueOptions fvo = new FormatValueOptions();
            FormatOptions fo = fvo.GetFormatOptions();
            fo.UseDefault = false;
            fo.Accuracy = precision;
            fo.SetUnitTypeId(UnitTypeId.FeetFractionalInches);
            fvo.SetFormatOptions(fo);

            return UnitFormatUtils.Format(imperialUnits, SpecTypeId.Length, size, true, fvo);
        }

        public static double ParseFeetFromFracInches(string size, double precision = (1 / 16.0))
        {
            // setup the options
            ValueParsingOptions vpo = new ValueParsingOptions();
            FormatOptions fo = vpo.GetFormatOptions();
            fo.UseDefault = false;
            fo.Accuracy = precision;
            fo.SetUnitTypeId(UnitTypeId.FractionalInches);
            vpo.SetFormatOptions(fo);
            // Negative entries are rejected by this parse and then fall to the plain number path
            // below, which reads them as inches too.
            vpo.AllowedValues = AllowedValues.NonNegative;

            if (UnitFormatUtils.TryParse(imperialUnits, SpecTypeId.Length, size, vpo,
                    out double val))
            {
                return val;
            }

            // Fallback for bare numbers, taken as inches; unparseable text gives NaN, as no length.
            if (double.TryParse(size, out double inches))
            {
                return Common.Math.Math.InToFt(inches);
            }

            return double.NaN;
        }

        public static double ParseFeetFromFracFeetInches(string size, double precision = (1 / 16.0))
        {
            // setup the options
            ValueParsingOptions vpo = new ValueParsingOptions();
            FormatOptions fo = vpo.GetFormatOptions();
            fo.UseDefault = false;
            fo.Accuracy = precision;
            fo.SetUnitTypeId(UnitTypeId.FeetFractionalInches);
            vpo.SetFormatOptions(fo);

            if (UnitFormatUtils.TryParse(imperialUnits, SpecTypeId.Length, size, vpo, out double val))
            {
                return val;
            }

            // Fallback for bare numbers, taken as feet; unparseable text gives NaN, as no length.
            if (double.TryParse(size, out double feet))
            {
                return feet;
            }

            return double.NaN;
        }
    }

}
