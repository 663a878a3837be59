using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace UiPath.ClipboardAI.Themes.Apollo.Converters
{
    /// <summary>
    /// Converts an icon's resource key to its drawing brush, looked up in the application's theme resources; a key
    /// with no such brush converts to null.
    /// </summary>
    internal class ResourceToImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null && TryGetDrawingBrush(value, out var icon) ? icon : null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            => Binding.DoNothing;

        protected virtual bool TryGetDrawingBrush(object resourceKey, out DrawingBrush icon)
        {
            icon = Application.Current?.TryFindResource(resourceKey) as DrawingBrush;
            return icon is not null;
        }
    }
}
