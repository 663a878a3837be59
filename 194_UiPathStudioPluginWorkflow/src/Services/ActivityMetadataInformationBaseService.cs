/*
 * Supplies the display name, description and category path for an activity type. The description
 * prefers the tooltip from the activity loader's type information and falls back to the type's own
 * description when the loader has none. The category comes from the type's CategoryAttribute, read
 * through TypeDescriptor. Every method is virtual, so subclasses can replace any single lookup.
 */
using System;
using System.ComponentModel;
using System.Linq;
using UiPath.Studio.Plugin.Workflow.Extensions;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal abstract class ActivityMetadataInformationBaseService : IActivityMetadataInformationService
    {
        /// <summary>
        /// The factory is called on every GetDescription call, so the loader is resolved at that
        /// moment and not once at construction.
        /// </summary>
        private readonly Func<IActivityLoaderService> _activityLoaderServiceFactory;

        protected ActivityMetadataInformationBaseService(
            Func<IActivityLoaderService> activityLoaderServiceFactory)
        {
            _activityLoaderServiceFactory = activityLoaderServiceFactory;
        }

        public virtual string GetDisplayName(Type activityType)
        {
            return activityType.DisplayName();
        }

        public virtual string GetDescription(Type activityType)
        {
            var activityTypeInformation =
                _activityLoaderServiceFactory().GetActivityTypeInformation(activityType);

            // A tooltip is returned as it is, even if empty, whenever type information exists;
            // only a null result falls back to the type's description.
            return activityTypeInformation == null
                ? activityType.Description()
                : activityTypeInformation.Tooltip;
        }

        public virtual string GetCategoryPath(Type activityType)
        {
            var categoryAttributes = TypeDescriptor.GetAttributes(activityType)
                .OfType<CategoryAttribute>()
                .ToArray();

            // A type with no CategoryAttribute gives null; with several, only the first one in the
            // returned array is used.
            return categoryAttributes.Length != 0
                ? categoryAttributes.ElementAt(0).Category
                : null;
        }
    }
}
