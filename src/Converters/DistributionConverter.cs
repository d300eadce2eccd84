/*
 * Lets radio buttons bind to a DistributionType: each button's ConverterParameter holds an enum
 * member's number as a string. Convert checks the button whose number matches the current value,
 * and ConvertBack turns a checked button back into that member.
 */
using HivModellingTool.Models;
using System;
using System.Globalization;
using System.Windows.Data;
using static HivModellingTool.Models.HivModel;

namespace HivModellingTool.Converters
{
    [ValueConversion(typeof(DistributionType), typeof(bool))]
    public class DistributionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DistributionType)
            {
                int intValue = 0;
                if (parameter is string)
                {
                    // If parsing fails, TryParse leaves intValue at 0, so a missing or non-numeric
                    // parameter is compared against member 0.
                    int.TryParse(parameter as string, out intValue);
                }
                // Parameter "2" gives true only when the value's underlying number is 2.
                return intValue == (int)((DistributionType)value);
            }
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool)
            {
                bool boolValue = (bool)value;
                int intValue = 0;
                if (parameter is string)
                {
                    int.TryParse(parameter as string, out intValue);
                }
                // A checked button gives the enum member for the parameter's number; the button
                // being unchecked leaves the source as the newly checked button set it.
                return boolValue ? (DistributionType)intValue : Binding.DoNothing;
            }
            // A non-bool target value maps to ERROR.
            return DistributionType.ERROR;
        }
    }
}
