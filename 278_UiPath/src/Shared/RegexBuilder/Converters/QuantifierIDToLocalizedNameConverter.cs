/*
 * A WPF value converter that turns a regex-builder quantifier ID into its localized display name
 * through a fixed lookup table. Converting back does nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using UiPath.Activities.System.Properties;

namespace UiPath.Shared.RegexBuilder.Converters
{
    internal class QuantifierIDToLocalizedNameConverter : IValueConverter
    {
        public static readonly IReadOnlyDictionary<string, string> QuantifierIDToNameMapper = new Dictionary<string, string>
            {
                { "EXT", UiPath_System_Activities.ExactlyQuantifierName },
                { "ANY", UiPath_System_Activities.AnyQuantifierName },
                { "OOM", UiPath_System_Activities.AtLeastOneQuantifierName },
                { "ZOO", UiPath_System_Activities.ZeroOrOneQuantifierName },
                { "BXYT", UiPath_System_Activities.BetweenXAndYQuantifierName }
            };

        /// <summary>
        /// A value that is not a string or that is an unknown ID makes the indexer throw, not
        /// return null.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) => QuantifierIDToNameMapper[value as string];

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
    }
}
