/*
 * A WPF value converter that turns a regex-builder operation ID into its display name through a
 * fixed lookup table. The table maps most IDs to localized resource strings. It maps ASEP and TSEP
 * to literal dash strings, which appear in the list as separators.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using UiPath.Activities.System.Properties;

namespace UiPath.Shared.RegexBuilder.Converters
{
    internal class OperationIDToLocalizedNameConverter : IValueConverter
    {
        /// <summary>
        /// Keys are matched exactly and case-sensitively, since the dictionary is built with the
        /// default string comparer.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> OperationIDToNameMapper = new Dictionary<string, string>
            {
                { "LIT", UiPath_System_Activities.LiteralOperationName },
                { "DIG", UiPath_System_Activities.DigitOperationName },
                { "ONEOF", UiPath_System_Activities.OneOfOperationName },
                { "NONEOF", UiPath_System_Activities.NotOneOfOperationName },
                { "ANYTHING", UiPath_System_Activities.AnythingOperationName },
                { "ANYWCHAR", UiPath_System_Activities.AnyWordCharacterOperationName },
                { "WHITESP", UiPath_System_Activities.WhitespaceOperationName },
                { "ST", UiPath_System_Activities.StartsWithOperationName },
                { "END", UiPath_System_Activities.EndsWithOperationName },
                { "ASEP", "------------" },
                { "ADV", UiPath_System_Activities.AdvancedOperationName },
                { "TSEP", "--------------" },
                { "EMAIL", UiPath_System_Activities.EmailOperationName },
                { "URL", UiPath_System_Activities.UrlOperationName },
                { "USDATE", UiPath_System_Activities.USDateOperationName },
                { "USPHONE", UiPath_System_Activities.USPhoneOperationName }
            };

        /// <summary>
        /// A value that is not a string becomes null and throws ArgumentNullException, and an
        /// unknown ID throws KeyNotFoundException.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => OperationIDToNameMapper[value as string];

        /// <summary>
        /// Returning Binding.DoNothing leaves the bound source unchanged when a two-way binding
        /// pushes a value back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
    }
}
