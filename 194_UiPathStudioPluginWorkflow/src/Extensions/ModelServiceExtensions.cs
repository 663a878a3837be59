using System;
using System.Activities;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Studio.Plugin.Workflow.Extensions
{
    /// <summary>
    /// Finds the activities and variables of the workflow that a designer's model service holds.
    /// </summary>
    public static class ModelServiceExtensions
    {
        /// <summary>True for activity types.</summary>
        public static bool AllActivitiesPredicate(Type type) => type != null && typeof(Activity).IsAssignableFrom(type);

        /// <summary>The activities of the whole workflow.</summary>
        public static IEnumerable<ModelItem> GetActivities(this ModelService modelService)
        {
            return modelService.GetActivities(modelService.Root);
        }

        /// <summary>The activities of the subtree under root, root included.</summary>
        public static IEnumerable<ModelItem> GetActivities(this ModelService modelService, ModelItem root)
        {
            return root == null ? Enumerable.Empty<ModelItem>() : modelService.Find(root, AllActivitiesPredicate);
        }

        /// <summary>The items of the workflow whose type the filter accepts.</summary>
        public static IEnumerable<ModelItem> GetActivities(this ModelService modelService, Predicate<Type> typeFilter)
        {
            return modelService.Root == null ? Enumerable.Empty<ModelItem>() : modelService.Find(modelService.Root, typeFilter);
        }

        /// <summary>The variables that the workflow declares anywhere.</summary>
        public static IEnumerable<ModelItem> GetVariables(this ModelService modelService)
        {
            return modelService.Root == null ? Enumerable.Empty<ModelItem>() : modelService.Find(modelService.Root, typeof(Variable));
        }
    }
}
