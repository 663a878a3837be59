/*
 * Turns a MessageBoxImage value into a bitmap of the matching Windows system icon for a WPF
 * binding. Values without a mapped icon give null. Inputs that are not a MessageBoxImage give
 * Binding.DoNothing, so the target keeps its current value. Converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Icon = System.Drawing.Icon;
using SystemIcons = System.Drawing.SystemIcons;

namespace UiPath.Agent
{
    public class IconToImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is MessageBoxImage image)
            {
                // Members such as None and the other MessageBoxImage values fall through to null
                // in GetSystemIcon, and then no image is shown.
                Icon icon = GetSystemIcon(image);
                if (icon == null)
                {
                    return null;
                }
                // Int32Rect.Empty takes the whole icon, and empty size options keep its native
                // size.
                return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }

            return Binding.DoNothing;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Several MessageBoxImage names share values (Information with Asterisk, Error and Stop
        /// with Hand, Warning with Exclamation), so these four cases also cover those aliases.
        /// </summary>
        private Icon GetSystemIcon(MessageBoxImage image)
        {
            switch (image)
            {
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
