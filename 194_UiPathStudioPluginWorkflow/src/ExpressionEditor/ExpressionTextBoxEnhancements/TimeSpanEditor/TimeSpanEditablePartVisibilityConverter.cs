using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using ActiproSoftware.Windows.Controls.Editors;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TimeSpanEditor
{
    /// <summary>
    /// Shows a part's box of <see cref="TimeSpanEditorControl"/> only while the editor's
    /// <see cref="TimeSpanEditableParts"/> hold that part (the converter parameter, by name).
    /// </summary>
    public class TimeSpanEditablePartVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is TimeSpanEditableParts parts && Enum.TryParse(parameter as string, out TimeSpanEditableParts part))
            {
                return parts.HasFlag(part) ? Visibility.Visible : Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
