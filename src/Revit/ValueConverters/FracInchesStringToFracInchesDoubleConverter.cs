using System;
using System.Windows;
using System.Windows.Data;

namespace RalveZo.Revit.ValueConverters
{
    /*
     * valueConverter - ConvertBack()
     * This module is to convert data from target to source.
     *
     * The IValueConverter interface provides two methods: 
     * 1) Convert -> which converts value in source with format based on the conversion logic and target receives value
     * 2) ConvertBack -> which convert value in target back to source.
     * 
     * Object targetType - use to restrict target control of only accepting value of this type. (eg. Text always expects value of type string)
     * Object parameter - to pass additional parameter that can be used in conversion from source to target or vice versa
     * object value - the actual value that will be propagated based on conversion.
     */
    [ValueConversion(typeof(double), typeof(string))]
    public class FracInchesStringToFracInchesDoubleConverter : IValueConverter
    {
        /// <summary>
        /// Shows a length in feet as fractional inches, rounded by the formatter's default
        /// precision.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter,
                              System.Globalization.CultureInfo culture)
        {
            // Converting Design Input to a string.
            return UnitUtil.FormatFractionalInches((double)value);
        }

        /// <summary>
        /// The value is cast to string, so a non-string target value throws here. Unreadable text
        /// gives no value, so the binding reports a conversion error and the source keeps its length.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter,
                                  System.Globalization.CultureInfo culture)
        {
            double feet = UnitUtil.ParseFeetFromFracInches((string)value);
            return double.IsNaN(feet) ? DependencyProperty.UnsetValue : feet;
        }
    }
}
