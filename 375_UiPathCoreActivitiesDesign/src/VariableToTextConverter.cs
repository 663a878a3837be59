/*
 * Displays any InArgument, given directly or inside a ModelItem, as its expression text,
 * optionally prefixed with a label passed as the converter parameter. ConvertBack wraps edited
 * text in a Visual Basic expression inside a new InArgument<string>.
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
    internal class VariableToTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var model = value as ModelItem;
            if (value == null) return null;

            var variable = (model != null ? model.GetCurrentValue() as InArgument : value as InArgument);
            if (variable != null)
            {
                if (variable.Expression == null) return variable.ToString();

                string text;
                // dynamic reads ExpressionText where the expression type has it. A type without it
                // throws at run time, and the catch uses the expression's ToString instead.
                dynamic expression = variable.Expression;
                try
                {
                    if (expression.ExpressionText == null) return null;
                    text = expression.ExpressionText.ToString();
                    if(string.IsNullOrEmpty(text)) text = null;
                }
                catch
                {
                    text = variable.Expression.ToString();
                }
                // Example: parameter Timeout with text 5000 gives "Timeout is 5000". Empty text
                // has become null and adds nothing after "is ".
                if(parameter != null) text = parameter.ToString() + " is " + text;
                return text;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                var ia = new InArgument<string>();
                if(value == null) ia.Expression = null;
                var str = value?.ToString();
                // Text is treated as a Visual Basic expression, not a literal. Blank input gives
                // an argument with no expression rather than null.
                if(string.IsNullOrWhiteSpace(str)) ia.Expression = null;
                else ia.Expression = new Microsoft.VisualBasic.Activities.VisualBasicValue<string>(str);
                return ia;
            }
            catch (Exception ex)
            {
                AppLog.Instance.Info(ex.Message);
                return null;
            }
        }
    }
}
