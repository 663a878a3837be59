/*
 * Chooses a DataTemplate by looking up implicit templates keyed by the item's concrete type, then
 * by each interface it implements. The lookup goes through the container's resource chain. When no
 * template is found, or the item or container is unusable, it falls back to the default selector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Studio.Shared.Converters
{
    public class InterfaceDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement element = container as FrameworkElement;
            if (item == null || element == null) return base.SelectTemplate(item, container);

            var type = item.GetType();
            // The concrete type comes first, so a class template wins over interface templates.
            // Base classes are never tried, and GetInterfaces returns interfaces in no fixed
            // order.
            IEnumerable<Type> types = Enumerable.Repeat(type, 1).Concat(type.GetInterfaces());
            DataTemplate found =
                types.Select(t => new DataTemplateKey(t))
                    .Select(element.TryFindResource)
                    .OfType<DataTemplate>()
                    .FirstOrDefault();

            return found ?? base.SelectTemplate(item, container);
        }
    }
}
