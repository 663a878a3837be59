/*
 * Supplies one detector each for DateTime, Boolean, Decimal, Int32 and Double. Each wraps the
 * framework TryParse with a chosen set of styles and a null format provider, so the current
 * culture decides separators and date order. Through BaseTypeDetector each one fits the
 * ITypeDetector contract, so a caller can test a cell string against every type in turn.
 */
using System;
using System.Globalization;

namespace UiPath.Core.Format
{
    internal class DateTimeDetector : BaseTypeDetector<DateTime>
    {
        public override bool CanConvert(string value, out DateTime result)
        {
            // NoCurrentDateDefault means a time-only string such as "10:30" gets the year-one date
            // rather than today's date. The whitespace flags let padded or inner-spaced text still
            // parse.
            return DateTime.TryParse(value, null, DateTimeStyles.AllowLeadingWhite
                                                  | DateTimeStyles.AllowTrailingWhite
                                                  | DateTimeStyles.AllowInnerWhite
                                                  | DateTimeStyles.NoCurrentDateDefault, out result);
        }
    }

    internal class BoolDetector : BaseTypeDetector<Boolean>
    {
        public override bool CanConvert(string value, out bool result)
        {
            return Boolean.TryParse(value, out result);
        }
    }

    internal class DecimalDetector : BaseTypeDetector<Decimal>
    {
        public override bool CanConvert(string value, out decimal result)
        {
            // Currency symbols, exponents and thousands separators are accepted, so under an en-US
            // culture "$1,234.50" and "1E3" both parse. A trailing sign, as in "5-", is accepted
            // too.
            return Decimal.TryParse(value, NumberStyles.AllowCurrencySymbol |
                                           NumberStyles.AllowExponent |
                                           NumberStyles.AllowDecimalPoint |
                                           NumberStyles.AllowLeadingSign |
                                           NumberStyles.AllowTrailingSign |
                                           NumberStyles.AllowLeadingWhite |
                                           NumberStyles.AllowTrailingWhite |
                                           NumberStyles.AllowThousands, null, out result);
        }
    }

    internal class IntDetector : BaseTypeDetector<Int32>
    {
        public override bool CanConvert(string value, out int result)
        {
            // NumberStyles.Number allows a decimal point and thousands separators, but an int
            // result still rejects a non-zero fraction: "1,000" and "2.0" parse, while "1.5"
            // fails.
            return int.TryParse(value, NumberStyles.Number, null, out result);
        }
    }

    internal class DoubleDetector : BaseTypeDetector<Double>
    {
        public override bool CanConvert(string value, out double result)
        {
            // These are the decimal styles without AllowCurrencySymbol, so "$5" fails here but
            // passes DecimalDetector.
            return Double.TryParse(value, 
                NumberStyles.AllowLeadingWhite |
                NumberStyles.AllowTrailingWhite |
                NumberStyles.AllowExponent |
                NumberStyles.AllowDecimalPoint |
                NumberStyles.AllowLeadingSign |
                NumberStyles.AllowTrailingSign |
                NumberStyles.AllowThousands, null, out result);
            
        }
    }
}
