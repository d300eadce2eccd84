/*
 * A one-way converter that joins the ValMain values of a sequence of LhsVarWrapper items into one
 * display string.
 */
using HivModellingTool.Models;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;


namespace HivModellingTool.Converters
{
    public class DisplayLhsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Convert LHS var wrapper to display string
            var retVal = "";
            // A null value or any other type fails this test and produces the empty string.
            if (value is IEnumerable<LhsVarWrapper>)
            {
                var lhs = value as IEnumerable<LhsVarWrapper>;
                List<string> lhsElement = new List<string>();
                foreach (var element in lhs)
                {
                    lhsElement.Add($"{element.ValMain}");
                }
                // ValMain values 1, 5 and 9 give "1 < 5 < 9". A single item gives no separator,
                // and an empty sequence gives "".
                retVal = String.Join(" < ", lhsElement.ToArray());
            }
            return retVal;

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
