/*
 * Selects the design properties that are visible and whose type is OutArgument or InOutArgument,
 * keeping their input order. The result is built eagerly into a new list, so later changes to the
 * source do not affect it.
 */
using System.Activities.DesignViewModels;
using System.Collections.Generic;

namespace System.Activities.ViewModels.Utils
{
    public static class ArgumentFilter
    {
        public static IEnumerable<ReadOnlyDesignProperty> FilterVisibleOutArgumentsProperties(IEnumerable<ReadOnlyDesignProperty> properties)
        {
            var retCollection = new List<ReadOnlyDesignProperty>();

            foreach (var property in properties)
            {
                // Hidden properties are dropped before their type is checked.
                if (!property.IsVisible)
                {
                    continue;
                }
                else
                {
                    if (property.Type.Is<OutArgument>() || property.Type.Is<InOutArgument>())
                    {
                        retCollection.Add(property);
                    }
                }
            }
            return retCollection;
        }
    }
}
