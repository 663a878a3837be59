/*
 * Exposes a currency number format as editable properties that read and write one private
 * NumberFormatInfo, and GetFormat hands that same object to .NET formatting. Every property
 * forwards straight to the shared info, so a change made through any of them affects the next
 * format call and Pattern. Pattern builds the standard "C" format string from the current
 * DecimalDigits, so callers format a value with Pattern and this provider together.
 */
using System.Globalization;
using System.Text;

namespace UiPath.Excel
{
    public class CurrencyNumberFormatProvider : ExcelValueFormatProvider, System.IFormatProvider
    {
        public string Symbol
        {
            get
            {
                return _actualFormatInfo.CurrencySymbol;
            }

            set
            {
                _actualFormatInfo.CurrencySymbol = value;
            }
        }

        public string DecimalSeparator
        {
            get
            {
                return _actualFormatInfo.CurrencyDecimalSeparator;
            }

            set
            {
                _actualFormatInfo.CurrencyDecimalSeparator = value;
            }
        }

        public string GroupSeparator
        {
            get
            {
                return _actualFormatInfo.CurrencyGroupSeparator;
            }

            set
            {
                _actualFormatInfo.CurrencyGroupSeparator = value;
            }
        }

        /// <summary>
        /// NumberFormatInfo rejects values outside 0 to 99 with ArgumentOutOfRangeException.
        /// </summary>
        public int DecimalDigits
        {
            get
            {
                return _actualFormatInfo.CurrencyDecimalDigits;
            }

            set
            {
                _actualFormatInfo.CurrencyDecimalDigits = value;
            }
        }

        /// <summary>
        /// Created through the constructor, so it starts with culture-independent defaults and is
        /// writable.
        /// </summary>
        private readonly NumberFormatInfo _actualFormatInfo = new();

        public object GetFormat(System.Type formatType)
        {
            if (formatType == typeof(NumberFormatInfo))
            {
                return _actualFormatInfo;
            }

            if (formatType == typeof(ExcelValueFormatProvider) || formatType == typeof(CurrencyNumberFormatProvider))
            {
                return this;
            }

            return null;
        }

        public string DisplayName => "Currency";

        public string Pattern
        {
            get
            {
                var sb = new StringBuilder();
                sb.Append("C");
                sb.Append(DecimalDigits);

                return sb.ToString();
            }
        }
    }
}
