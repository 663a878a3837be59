/*
 * Wraps one DateTimeFormatInfo and supplies it to formatting; setting Pattern overwrites both its
 * short date pattern and its short time pattern.
 */
using System.Globalization;

namespace UiPath.Excel
{
    public class DateTimeFormatProvider : ExcelValueFormatProvider, System.IFormatProvider
    {
        public string Pattern
        {
            get
            {
                return _actualFormatInfo.ShortDatePattern;
            }

            set
            {
                _actualFormatInfo.ShortDatePattern = value;
                _actualFormatInfo.ShortTimePattern = value;
            }
        }

        public string DisplayName => "DateTime";

        private readonly DateTimeFormatInfo _actualFormatInfo = new();

        /// <summary>
        /// Returns the same DateTimeFormatInfo whatever type is requested.
        /// </summary>
        public object GetFormat(System.Type formatType)
        {
            return _actualFormatInfo;
        }
    }
}
