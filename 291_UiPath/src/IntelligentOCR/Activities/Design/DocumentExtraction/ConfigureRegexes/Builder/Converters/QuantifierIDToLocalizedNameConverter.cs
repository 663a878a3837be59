/*
 * Maps quantifier ids to localized display names for one-way WPF bindings, using the same five
 * keys as the table in RegExQuantifier.
 */
using System;
using System.Windows.Data;
using System.Collections.Generic;
using UiPath.IntelligentOCR.Activities.Extensions;
using UiPath.IntelligentOCR.Activities.Design.Properties;


namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureRegexes.Builder.Converters
{
    internal class QuantifierIDToLocalizedNameConverter : IValueConverter
    {
        public static readonly IReadOnlyDictionary<string, string> QuantifierIDToNameMapper = new Dictionary<string, string>()
        {
            {"EXT", UiPath_IntelligentOCR_Activities_Design.Regex_ExactlyQuantifierName},
            {"ANY", UiPath_IntelligentOCR_Activities_Design.Regex_AnyQuantifierName},
            {"OOM", UiPath_IntelligentOCR_Activities_Design.Regex_AtLeastOneQuantifierName},
            {"ZOO", UiPath_IntelligentOCR_Activities_Design.Regex_ZeroOrOneQuantifierName},
            {"BXYT", UiPath_IntelligentOCR_Activities_Design.Regex_BetweenXAndYQuantifierName},
        };

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not a string becomes a null key and throws ArgumentNullException,
            // and an id outside the five keys throws KeyNotFoundException.
            return QuantifierIDToNameMapper[value as string];
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returning Binding.DoNothing keeps any edit of the displayed name from changing the
            // bound id.
            return Binding.DoNothing;
        }
    }
}
