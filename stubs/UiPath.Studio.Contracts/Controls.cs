// Stand-in for the maker's studio contracts assembly: written from part 352's XAML only.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace UiPath.Studio.Activities.Api
{
    /// <summary>
    /// Attached text that names a control for UI test automation.
    /// </summary>
    public static class AndroidContentDescription
    {
        public static readonly DependencyProperty AndroidContentDescriptionProperty =
            DependencyProperty.RegisterAttached("AndroidContentDescription", typeof(string), typeof(AndroidContentDescription));

        public static string GetAndroidContentDescription(DependencyObject element) =>
            (string)element.GetValue(AndroidContentDescriptionProperty);

        public static void SetAndroidContentDescription(DependencyObject element, string value) =>
            element.SetValue(AndroidContentDescriptionProperty, value);
    }
}

namespace UiPath.Studio.Activities.Api.Converters
{
    /// <summary>
    /// true: Visible; anything else: Collapsed. Back: Visible gives true.
    /// </summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is true ? Visibility.Visible : Visibility.Collapsed;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is Visibility visibility && visibility == Visibility.Visible;
    }
}
