using System;
using System.Windows.Data;
using System.Globalization;
using UiPath.UIAutomationNext.Utils;
using UiPath.Semantic.Activities.Services;
using UiPath.UIAutomationNext.Enums;

namespace UiPath.ClipboardAI.Converters
{
    /// <summary>
    /// This Converter only works with Array of 2 strings.
    /// First item is Date String and the second item is a DateTime Format.
    /// </summary>
    class DisplayDateFormatConverter : IMultiValueConverter
    {
        /// <summary>
        /// Returns null when either the date text or the format is null, or the format does not read
        /// the text, so the bound element shows nothing.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if(values[0]?.ToString() is not string sDateString)
            {
                return null;
            }

            if (values[1]?.ToString() is not string strSourceDateFormat)
            {
                return null;
            }
            // Strips an ordinal suffix when the helper finds one, so only the plain date text
            // reaches the parser.
            var finalSntanceInput = DateTimeHelper.TryExcludeOrdinalIndicator(sDateString, out var sDateSplitOrdinalIndicator)
                ? sDateSplitOrdinalIndicator
                : sDateString;

            // The source format is used for parsing, and its display counterpart is used for
            // output.
            var actualDateFormat = DateTimeHelper.GetDisplayFormat(strSourceDateFormat);

            // A text that the source format does not read gives null too, not the default date.
            if (!UiPath.UIAutomationNext.Utils.DateTimeUtils.TryParseDate(finalSntanceInput, strSourceDateFormat, out var parsedDate))
            {
                return null;
            }
            
            return parsedDate.ToString(actualDateFormat);
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[] { System.Windows.Data.Binding.DoNothing };
        }        
    }
}
