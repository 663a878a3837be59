/*
 * Turns a MessageBoxImage value into a bitmap of the matching Windows system icon so WPF can show
 * it. GetSystemIcon picks the SystemIcons entry. Other values, including None, and inputs that are
 * not a MessageBoxImage return Binding.DoNothing, which leaves the target unchanged. ConvertBack
 * gives UnsetValue.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace UiPath.Studio.Shared.Converters
{
    public class IconToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is MessageBoxImage)
            {
                var messageBoxImage = (MessageBoxImage)value;
                var icon = GetSystemIcon(messageBoxImage);
                if (icon == null)
                {
                    return Binding.DoNothing;
                }
                
                // Int32Rect.Empty takes the whole icon, and the pixels are copied into a new
                // BitmapSource.
                return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }

            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        private Icon GetSystemIcon(MessageBoxImage image)
        {
            switch (image)
            {
                // Information shares its value with Asterisk, Error and Stop share theirs with
                // Hand, and Warning shares its value with Exclamation, so these four cases also
                // cover those names.
                case MessageBoxImage.Asterisk:
                    return SystemIcons.Information;

                case MessageBoxImage.Hand:
                    return SystemIcons.Error;

                case MessageBoxImage.Exclamation:
                    return SystemIcons.Warning;

                case MessageBoxImage.Question:
                    return SystemIcons.Question;

                default:
                    return null;
            }
        }
    }
}
