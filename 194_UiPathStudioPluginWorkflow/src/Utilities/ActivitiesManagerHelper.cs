/*
 * Decides whether an exported activity type is hidden. It is hidden when its full name is in the
 * cache, or when it implements IActivityTemplateFactory<T> for a T whose full name is in the
 * cache. A null cache hides nothing.
 */
using System;
using System.Activities.Presentation;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Studio.Plugin.Workflow.Utilities
{
    public static class ActivitiesManagerHelper
    {
        public static bool IsHiddenActivity(HashSet<string> hiddenActivitiesCache, Type exportedType)
        {
            if (hiddenActivitiesCache?.Contains(exportedType.FullName) == true)
            {
                return true;
            }

            // Only the first generic IActivityTemplateFactory interface found is inspected.
            var factoryInterface = exportedType.GetInterfaces().FirstOrDefault(i => i.IsGenericType
                                                                                    && i.GetGenericTypeDefinition() == typeof(IActivityTemplateFactory<>));
            if (factoryInterface != null
                && factoryInterface.GetGenericArguments().Any(i => hiddenActivitiesCache?.Contains(i.FullName) == true))
            {
                return true;
            }

            return false;
        }
    }
}
