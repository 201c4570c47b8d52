using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using OnGuardMigrationWizard.Resources;
using OnGuardUtilities.FieldMapping;

namespace OnGuardMigrationWizard.ViewModel
{
    /// <summary>
    /// Converter that mixes the current cardholder with the total in a 'current / total' format
    /// </summary>
    public class CurrentCardholderConverter : IMultiValueConverter
    {
        /// <summary>
        /// Implementation of the Convert function.
        /// </summary>
        /// <param name="values">Array of objects left to the MultiBinding converter</param>
        /// <param name="targetType">target type conversion (not used)</param>
        /// <param name="parameter">converter parameter (not used)</param>
        /// <param name="culture">culture used for conversion</param>
        /// <returns>A string in the format 'current / total'</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[1] must be a List<OnGuardMappedCardholder>; any other type throws
            // InvalidCastException. Example: 5 and a list of 120 give "5 / 120".
            return String.Format("{0} / {1}",
                values[0],
                ((List<OnGuardMappedCardholder>) values[1]).Count);
        }

        /// <summary>
        /// Unused function.
        /// </summary>
        /// <param name="value">value this binding converter is trying to convert.</param>
        /// <param name="targetType">target type conversion (not used)</param>
        /// <param name="parameter">converter parameter (not used)</param>
        /// <param name="culture">culture used for conversion</param>
        /// <returns>Nothing.</returns>
        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Converter that converts seconds into a time format hh:mm:ss.
    /// </summary>
    public class LongToTimeConverter : IValueConverter
    {
        /// <summary>
        /// Implementation of the Convert interface function.
        /// </summary>
        /// <param name="value">value left of the converter to convert</param>
        /// <param name="targetType">target type conversion (not used)</param>
        /// <param name="parameter">converter parameter (not used)</param>
        /// <param name="culture">culture used for conversion</param>
        /// <returns>A formatted string with the time (in hh:mm:ss format)</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed long, since an int cannot be unboxed to long. Example:
            // 3725 gives "01:02:05".
            long seconds = (long)value % 60;
            long minutes = ((long)value / 60) % 60;
            // Hours do not wrap at 24, so 90000 seconds gives "25:00:00".
            long hours = (long)value / 3600;
            return String.Format("{0:00}:{1:00}:{2:00}", hours, minutes, seconds);
        }

        /// <summary>
        /// Unused function.
        /// </summary>
        /// <param name="value">value this binding converter is trying to convert.</param>
        /// <param name="targetType">target type conversion (not used)</param>
        /// <param name="parameter">converter parameter (not used)</param>
        /// <param name="culture">culture used for conversion</param>
        /// <returns>Nothing.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
