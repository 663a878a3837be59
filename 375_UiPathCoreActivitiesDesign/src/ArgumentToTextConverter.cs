/*
 * Shows an InArgument<string>, given directly or inside a ModelItem, as its expression's text, and
 * turns edited text back into a new InArgument<string>.
 */
using System;
using System.Activities;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace UiPath.Core.Activities.Design
{
    internal class ArgumentToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var model = value as ModelItem;
                if (value == null) return null;

                var argument = (model != null ? model.GetCurrentValue() as InArgument<string> : value as InArgument<string>);
                if (argument != null)
                {
                    // A missing expression, empty text, a value of another type or any exception
                    // all give null, so the binding target shows nothing.
                    if (argument.Expression == null) return null;
                    var text = argument.Expression.ToString();
                    return string.IsNullOrEmpty(text) ? null : text;
                }
                
                return null;
            }
            catch (Exception ex)
            {
                AppLog.Instance.Info(ex.Message);
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null) return null;
            var str = value.ToString();
            // Blank or whitespace-only input clears the argument instead of wrapping empty text.
            if (string.IsNullOrWhiteSpace(str)) return null;
            return new InArgument<string>(str);
        }
    }
}
