/*
 * Finds a drawing brush for a resource key through the base converter first. Failing that, it
 * looks in a dictionary loaded from this assembly's Semantic.xaml theme. The dictionary is built
 * once, on first use, and all instances share it.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Media;

namespace UiPath.ClipboardAI.Converters
{
    class ResourceToImageConverter : UiPath.ClipboardAI.Themes.Apollo.Converters.ResourceToImageConverter
    {
        private static readonly Lazy<ResourceDictionary> s_icons = new Lazy<ResourceDictionary>(() => new ResourceDictionary() { Source = new Uri($"pack://application:,,,/{Assembly.GetExecutingAssembly().GetName().Name};component/themes/Semantic.xaml") });

        protected override bool TryGetDrawingBrush(object resourceKey, out DrawingBrush icon)
        {
            if (!base.TryGetDrawingBrush(resourceKey, out icon))
            {
                icon = s_icons.Value[resourceKey] as DrawingBrush;
            }

            return icon is not null;
        }
    }
}
