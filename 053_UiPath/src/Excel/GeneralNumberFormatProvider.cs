/*
 * Exposes a plain number format as editable properties over one private NumberFormatInfo, which
 * GetFormat hands to .NET formatting. Pattern builds the standard "N" format string from the
 * current DecimalDigits, so DecimalDigits 3 yields "N3". Because the precision travels in that
 * string, the formatted result shows three decimals.
 */
using System.Globalization;
using System.Text;

namespace UiPath.Excel
{
    public class GeneralNumberFormatProvider : ExcelValueFormatProvider, System.IFormatProvider
    {
        public string DecimalSeparator
        {
            get
            {
                return _actualFormatInfo.NumberDecimalSeparator;
            }

            set
            {
                _actualFormatInfo.NumberDecimalSeparator = value;
            }
        }

        public string GroupSeparator
        {
            get
            {
                return _actualFormatInfo.NumberGroupSeparator;
            }

            set
            {
                _actualFormatInfo.NumberGroupSeparator = value;
            }
        }

        /// <summary>
        /// Backed by NumberDecimalDigits, which accepts only 0 to 99.
        /// </summary>
        public int DecimalDigits
        {
            get
            {
                return _actualFormatInfo.NumberDecimalDigits;
            }

            set
            {
                _actualFormatInfo.NumberDecimalDigits = value;
            }
        }

        public string Pattern
        {
            get
            {
                var sb = new StringBuilder();
                sb.Append("N");
                sb.Append(DecimalDigits);

                return sb.ToString();
            }
        }

        public string DisplayName => "Number";

        private readonly NumberFormatInfo _actualFormatInfo = new();

        /// <summary>
        /// Returns the format info for numeric formatting, this object for lookups by provider
        /// type, and null for anything else.
        /// </summary>
        public object GetFormat(System.Type formatType)
        {
            if (formatType == typeof(NumberFormatInfo))
            {
                return _actualFormatInfo;
            }

            if (formatType == typeof(ExcelValueFormatProvider) || formatType == typeof(GeneralNumberFormatProvider))
            {
                return this;
            }

            return null;
        }
    }
}
