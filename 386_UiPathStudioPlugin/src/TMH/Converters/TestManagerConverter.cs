/*
 * A one-way binding converter that turns Testcase and Project objects into their formatted display
 * text and other objects into ToString output. ConvertBack always throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using UiPath.Studio.Plugin.TMH.Utils;
using UiPath.Studio.TMHApi.Models;

namespace UiPath.Studio.Plugin.TMH.Converters
{
    using Project = UiPath.Studio.TMHApi.Models.Project;

    public class TestManagerConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null stays null instead of becoming an empty string.
            if (value == null)
            {
                return null;
            }

            return value switch
            {
                Testcase testcase => testcase.ToFormattedString(),
                Project project => project.ToFormattedString(),
                _ => value.ToString(),
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
