/*
 * Binding converter that reports whether the modern flowchart canvas is on. It reads
 * ModernCanvasEnabled from the DesignerConfigurationService in the editing context of the bound
 * ModelItem.
 */
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Globalization;
using System.Windows.Data;

namespace UiPath.Studio.Plugin.Workflow.Converters
{
    public sealed class IsModernFlowChartEnabledConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var modelItem = value as ModelItem;
            if (modelItem is null)
            {
                // A null value or any value that is not a ModelItem reads as disabled.
                return false;
            }

            return modelItem.GetEditingContext().Services.GetService<DesignerConfigurationService>().ModernCanvasEnabled;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The converter works one way only, so writing a value back through the binding
            // throws.
            throw new NotSupportedException();
        }
    }
}
