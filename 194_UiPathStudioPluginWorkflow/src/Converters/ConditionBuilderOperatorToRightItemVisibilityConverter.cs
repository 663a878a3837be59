/*
 * WPF value converter that collapses the condition builder's right-hand item for the six
 * type-check operators listed in Convert and shows it for everything else. It converts in one
 * direction only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.Converters
{
    public class ConditionBuilderOperatorToRightItemVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is Operator condition)
            {
                switch (condition)
                {
                    case Operator.IsArray:
                    case Operator.IsDateTime:
                    case Operator.IsDictionary:
                    case Operator.IsNumericValue:
                    case Operator.IsNumber:
                    case Operator.IsString:
                        return Visibility.Collapsed;
                }
            }
            // Any other operator, and any value that is not an Operator (null included), yields
            // Visible.
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Because ConvertBack throws, a binding that uses this converter must not push values
            // back to its source.
            throw new NotSupportedException();
        }
    }
}
