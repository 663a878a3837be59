/*
 * Turns regex builder operation ids into display names for WPF bindings, one way only. Most ids
 * map to localized resource strings. The lookup table is public and static, so other code can read
 * the same id set.
 */
using System;
using System.Windows.Data;
using System.Collections.Generic;
using UiPath.IntelligentOCR.Activities.Extensions;
using UiPath.IntelligentOCR.Activities.Design.Properties;


namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureRegexes.Builder.Converters
{
    internal class OperationIDToLocalizedNameConverter : IValueConverter
    {
        /// <summary>
        /// Keys use the default case-sensitive string comparer, so "lit" is not found. "ASEP" and
        /// "TSEP" map to fixed runs of dashes rather than resources, so they read the same in every
        /// culture.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> OperationIDToNameMapper = new Dictionary<string, string>()
        {
            {"LIT", UiPath_IntelligentOCR_Activities_Design.Regex_LiteralOperationName},
            {"DIG", UiPath_IntelligentOCR_Activities_Design.Regex_DigitOperationName},
            {"ONEOF", UiPath_IntelligentOCR_Activities_Design.Regex_OneOfOperationName},
            {"NONEOF", UiPath_IntelligentOCR_Activities_Design.Regex_NotOneOfOperationName},
            {"ANYTHING", UiPath_IntelligentOCR_Activities_Design.Regex_AnythingOperationName },
            {"ANYWCHAR", UiPath_IntelligentOCR_Activities_Design.Regex_AnyWordCharacterOperationName },
            {"WHITESP", UiPath_IntelligentOCR_Activities_Design.Regex_WhitespaceOperationName },
            {"ST", UiPath_IntelligentOCR_Activities_Design.Regex_StartsWithOperationName },
            {"END", UiPath_IntelligentOCR_Activities_Design.Regex_EndsWithOperationName },

            {"ASEP", "------------" },
            {"ADV", UiPath_IntelligentOCR_Activities_Design.Regex_AdvancedOperationName },
            {"TSEP", "--------------" },

            {"EMAIL", UiPath_IntelligentOCR_Activities_Design.Regex_EmailOperationName},
            {"URL", UiPath_IntelligentOCR_Activities_Design.Regex_UrlOperationName },
            {"USDATE", UiPath_IntelligentOCR_Activities_Design.Regex_USDateOperationName },
            {"USPHONE", UiPath_IntelligentOCR_Activities_Design.Regex_USPhoneOperationName },
        };

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A non-string value becomes a null key and throws ArgumentNullException, and an
            // unknown id throws KeyNotFoundException, so every bound value must be one of the keys
            // above.
            return OperationIDToNameMapper[value as string];
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Binding.DoNothing tells WPF to leave the source untouched, so edits to the displayed
            // name never write an id back.
            return Binding.DoNothing;
        }
    }
}
