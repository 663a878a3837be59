/*
 * Gives the bounds of a target element as a Rect measured from the host element set in the
 * UIElement property. The parameter names the target either as the element itself or as a string
 * matched against the Name or Tag of the host's children. A missing target yields an empty Rect.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using UiPath.Shared.Recorder.Design.Extensions;

namespace UiPath.ClipboardAI.Converters
{
    class ElementToRectConverter : IValueConverter
    {
        public UIElement UIElement { get; set; }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var elem = parameter as FrameworkElement;

            if(parameter is string s && UIElement != null)
            {
                elem = UIElement.GetFirstChild<FrameworkElement>(x => x.Name == s || x.Tag as string == s);
            }

            if (elem == null)
            {
                return new Rect();
            }

            var pos = elem.TranslatePoint(new Point(), UIElement);
            return new Rect(pos.X, pos.Y, elem.ActualWidth, elem.ActualHeight);
        }
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
    }
}
