/*
 * Reads the attributes of a constant selector for display. Only a ModelItem holding an
 * InArgument<string> whose expression is a Literal<string> is parsed. Other expressions, other
 * values and any error give null, and exceptions are logged.
 */
using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Globalization;
using System.Windows.Data;

namespace UiPath.Core.Activities.Design
{
    internal class SelectorToAttributesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var model = value as ModelItem;
                if (model != null)
                {
                    var argument = model.GetCurrentValue() as InArgument<string>;
                    if (argument != null)
                    {
                        // Any other expression type, such as a Visual Basic expression, is skipped
                        // and falls through to null.
                        var literal = argument.Expression as System.Activities.Expressions.Literal<string>;
                        if (literal != null)
                        {
                            try
                            {
                                // The element is disposed when the using block exits, after
                                // Attributes has been read for the return value.
                                using (var ele = new UiPath.Core.UiElement(UiPath.Core.SelectorStrategy.Runtime))
                                {
                                    ele.Timeout = 0;
                                    ele.Selector = new UiPath.Core.Selector(literal.Value);
                                    return ele.Attributes;
                                }
                            }
                            catch (Exception ex)
                            {
                                // Selector errors are logged here and fall through to null instead
                                // of reaching the outer handler.
                                AppLog.Instance.Info(ex.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppLog.Instance.Info(ex.Message);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
