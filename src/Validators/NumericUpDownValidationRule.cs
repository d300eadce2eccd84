/*
 * A WPF validation rule for numeric input: the value's text must parse as a double and, unless
 * both bounds are zero, lie within MinValue..MaxValue inclusive.
 */
using System;
using System.Windows.Controls;
using System.Globalization;

namespace HivModellingTool.Validators
{
    class NumericUpDownValidationRule : ValidationRule
    {
        /// <summary>
        /// Defaults span the whole double range, so with no bounds set any parseable number passes.
        /// </summary>
        private double _minValue = Double.MinValue;
        public double MinValue
        {
            get
            {
                return _minValue;
            }
            set
            {
                _minValue = value;
            }
        }
             
        private double _maxValue = Double.MaxValue;        
        public double MaxValue
        {
            get
            {
                return _maxValue;
            }
            set
            {
                _maxValue = value;
            }
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            ValidationResult result = new ValidationResult(true, null);

            // Null becomes empty text, which fails parsing; double.TryParse is called without the
            // cultureInfo argument, so the current culture decides the decimal separator.
            string strVal = (value ?? string.Empty).ToString();
            double doubleVal = double.NaN;
            if (double.TryParse(strVal, out doubleVal))
            {
                // Both bounds at 0.0 switch the range test off: with Min 0 and Max 0 the input 5
                // is valid, while with Min 0 and Max 10 it must lie in 0..10.
                if ((MinValue != 0.0 || MaxValue != 0.0) && (doubleVal < MinValue || doubleVal > MaxValue))
                {
                    result = new ValidationResult(false, "Value is outside of allowed range [" + MinValue + ", " + MaxValue + "]");
                }
            }
            else
            {
                result = new ValidationResult(false, "String is not a valid number");
            }

            return result;
        }
    }
}
