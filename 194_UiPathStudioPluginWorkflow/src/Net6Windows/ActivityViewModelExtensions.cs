using System;
using System.Activities.DesignViewModels;
using System.Collections.Generic;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.Presentation;

namespace UiPath.Studio.Plugin.Workflow.Net6Windows
{
    /// <summary>
    /// Compares the property view models currently shown with a new set of design properties to
    /// decide whether the view needs rebuilding.
    /// </summary>
    public static class ActivityViewModelExtensions
    {
        public static bool IsPropertyCollectionChanged(this IEnumerable<IWidgetViewModel> viewModelProperties,
            IReadOnlyList<ReadOnlyDesignProperty> newProperties)
        {
            var visibleViewModelProperties = viewModelProperties.GetComparableProperties(newProperties).ToArray();
            // if the number of properties is different, update to refresh property order later
            if (visibleViewModelProperties.Length !=
                newProperties.Count(p => p.IsVisible))
            {
                return true;
            }

            // if the content of non container properties is different, update is needed
            return newProperties.OrderBy(p => p.OrderIndex)
                                .Where(p => p.IsVisible)
                                .Zip(visibleViewModelProperties)
                                .Any(pair => !pair.Item2.MatchesProperty(pair.Item1));
        }

        private static IEnumerable<IWidgetViewModel> GetComparableProperties(
            this IEnumerable<IWidgetViewModel> viewModelProperties, IReadOnlyList<ReadOnlyDesignProperty> newProperties)
        {
            // if the new model does not contain container properties, other properties should be filtered out for comparison.
            if (!newProperties.Any(p => p.Widget.IsContainer()))
            {
                return viewModelProperties.Where(p => !p.IsContainer());
            }

            return viewModelProperties;
        }
    }
}
