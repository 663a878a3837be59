/*
 * Maps a workflow designer ModelItem to a Drawing for its icon, using a key built from the item's
 * type name. The static constructor preloads every DrawingBrush in this assembly's
 * themes/icons.xaml into a shared cache. Convert checks that cache first, then application
 * resources, and caches any hit found there. Conversion is one-way.
 */
using System;
using System.Activities.Presentation.Model;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace UiPath.Core.Activities.Design
{
    internal class ActivityIconConverter : IValueConverter
    {
        /// <summary>
        /// Keyed by resource key, such as SequenceIcon, and holds copies of the drawings rather
        /// than the resource objects themselves.
        /// </summary>
        private static Dictionary<string, Drawing> s_iconCache = new Dictionary<string, Drawing>();
        static ActivityIconConverter()
        {
            try
            {
                // The pack URI is built from the executing assembly's name, so the XAML must be
                // compiled into this assembly. A load failure is only traced and leaves the cache
                // partly or wholly empty.
                var icons = new ResourceDictionary() { Source = new Uri(String.Format("pack://application:,,,/{0};component/themes/icons.xaml", System.Reflection.Assembly.GetExecutingAssembly().GetName().Name)) };
                foreach (var key in icons.Keys)
                {
                    DrawingBrush drawingBrush = icons[key] as DrawingBrush;
                    if (drawingBrush != null)
                    {
                        s_iconCache[key.ToString()] = drawingBrush.Drawing?.CloneCurrentValue();
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine( $"ActivityIconConverter error: {ex.ToString()}");
            }
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value == null) return null;

                var type = (value as ModelItem).ItemType;
                var key = type.Name;
                // Generic type names carry an arity suffix: ForEach`1 becomes ForEach, giving the
                // key ForEachIcon.
                if (type.IsGenericType) key = key.Split('`')[0];
                key += "Icon";

                Drawing drawing = null;

                if (s_iconCache.TryGetValue(key, out drawing))
                {
                    // Each caller gets its own clone instead of the shared cached instance.
                    return drawing.Clone();
                }

                var icon = Application.Current.Resources[key] as DrawingBrush;
                if (icon == null)
                {
                    // The generic fallback is not cached, so a type without its own icon repeats
                    // the resource lookup on every call.
                    icon = Application.Current.Resources["GenericLeafActivityIcon"] as DrawingBrush;
                }
                else
                {
                    s_iconCache[key] = icon.Drawing.CloneCurrentValue();
                }

                return icon.Drawing.CloneCurrentValue();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
