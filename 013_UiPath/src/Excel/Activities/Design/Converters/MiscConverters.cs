/*
 * Two WPF binding converters for the Excel designers: one turns a resource key into an image from
 * the assembly's icon dictionary, the other shows or hides a workbook path field from the current
 * values of two activity arguments.
 */
using System;
using System.Diagnostics;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Presentation.Model;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace UiPath.Excel.Activities.Design.Converters
{
    internal class ResourceToImageConverter : IValueConverter
    {
        /// <summary>
        /// Loaded once from this assembly's themes/icons.xaml, found through the assembly's own
        /// name in the pack URI; the converter parameter is the key.
        /// </summary>
        private static ResourceDictionary s_iconResources = new ResourceDictionary()
        {
            Source = new Uri($"pack://application:,,,/{Assembly.GetExecutingAssembly().GetName().Name};component/themes/icons.xaml")
        };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (parameter == null)
                {
                    return null;
                }

                DrawingImage icon = null;

                // Only DrawingBrush resources yield an image, their Drawing wrapped in a new
                // DrawingImage; other types or a missing key give null, and errors are traced and
                // give null.
                DrawingBrush templatedIcon = s_iconResources[parameter] as DrawingBrush;
                if (templatedIcon != null)
                {
                    icon = new DrawingImage();
                    icon.Drawing = templatedIcon.Drawing;
                }

                return icon;
            }
            catch (Exception e)
            {
                Trace.TraceError(e.Message);
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }

    internal class WorkbookArgumentsToWorkbookPathVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            bool hasUsedWorkbookPath = false;

            if (values != null && values.Length == 2)
            {
                var workbookPathNull = values[0] as ModelItem;
                var useWorkbookNull = values[1] as ModelItem;
                // Visible when the path argument has a value or the second argument is empty.
                // Example: empty path and a set second argument give false or false, so Collapsed.
                hasUsedWorkbookPath = !GetIsNull(workbookPathNull) || GetIsNull(useWorkbookNull);
            }

            if (parameter is bool &&
                (bool)parameter)
            {
                // A true bool parameter inverts the result, including the false given for a
                // wrong-sized values array.
                hasUsedWorkbookPath = !hasUsedWorkbookPath;
            }

            return hasUsedWorkbookPath ? Visibility.Visible : Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private bool GetIsNull(object value)
        {
            // True unless a string literal or text expression holds a non-null value; no argument,
            // no expression or another expression type stays true.
            bool result = true;

            if (value is string)
            {
                result = false;
            }
            
            if (value != null)
            {
                Argument arg;
                var modelItem = value as ModelItem;
                if (modelItem != null)
                {
                    arg = modelItem.GetCurrentValue() as Argument;
                }
                else
                {
                    arg = value as Argument;
                }

                if (arg?.Expression != null)
                {
                    var literal = arg.Expression as Literal<string>;
                    if (literal != null)
                    {
                        result = literal.Value == null;
                    }
                    else
                    {
                        var text = arg.Expression as ITextExpression;
                        if (text != null)
                        {
                            result = text.ExpressionText == null;
                        }
                    }
                }
            }

            return result;
        }
    }
}
