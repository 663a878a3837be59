/*
 * Exposes a percent number format as editable properties over one private NumberFormatInfo, and
 * GetFormat returns that info for .NET formatting. Unlike the number and currency providers,
 * Pattern is a bare "P" with no precision, so the digit count comes from PercentDecimalDigits
 * inside the format info at format time. The "P" specifier multiplies the value by 100 before the
 * symbol is applied.
 */
using System.Globalization;

namespace UiPath.Excel
{
    public class PercentageNumberFormatProvider : ExcelValueFormatProvider, System.IFormatProvider
    {
        public string Symbol
        {
            get
            {
                return _actualFormatInfo.PercentSymbol;
            }

            set
            {
                _actualFormatInfo.PercentSymbol = value;
            }
        }

        public string DecimalSeparator
        {
            get
            {
                return _actualFormatInfo.PercentDecimalSeparator;
            }

            set
            {
                _actualFormatInfo.PercentDecimalSeparator = value;
            }
        }

        public string GroupSeparator
        {
            get
            {
                return _actualFormatInfo.PercentGroupSeparator;
            }

            set
            {
                _actualFormatInfo.PercentGroupSeparator = value;
            }
        }

        public int DecimalDigits
        {
            get
            {
                return _actualFormatInfo.PercentDecimalDigits;
            }

            set
            {
                _actualFormatInfo.PercentDecimalDigits = value;
            }
        }

        private readonly NumberFormatInfo _actualFormatInfo = new();

        /// <summary>
        /// Sets the percent symbol explicitly, so a fresh provider formats with "%" until Symbol is
        /// reassigned.
        /// </summary>
        public PercentageNumberFormatProvider()
        {
            this.Symbol = "%";
        }

        public object GetFormat(System.Type formatType)
        {
            if (formatType == typeof(NumberFormatInfo))
            {
                return _actualFormatInfo;
            }

            if (formatType == typeof(ExcelValueFormatProvider) || formatType == typeof(PercentageNumberFormatProvider))
            {
                return this;
            }

            return null;
        }

        public string DisplayName
        {
            get
            {
                return "Percentage";
            }
        }

        /// <summary>
        /// Because DecimalDigits is not embedded here, with DecimalDigits 1 the value 0.256 formats
        /// as 25.6 plus the symbol.
        /// </summary>
        public string Pattern
        {
            get
            {
                return "P";
            }
        }
    }
}
