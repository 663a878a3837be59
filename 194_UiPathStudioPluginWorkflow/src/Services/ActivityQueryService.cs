/*
 * Resolves an activity type name through the activity loader. If a type is found, it finds that
 * type's icon and converts the drawing into a cross-domain image data object. Compatibility checks
 * are passed straight to the loader.
 */
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.WebService.AssemblyGeneration;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    internal class ActivityQueryService : MarshalByRefServiceBase, IActivityQueryService, IActivityIconService
    {
        private readonly IActivityIconFinder _activityIconFinder;
        private readonly IActivityLoaderService _activityLoaderService;

        public ActivityQueryService(IActivityIconFinder activityIconFinder, IActivityLoaderService activityLoaderService)
        {
            _activityIconFinder = activityIconFinder;
            _activityLoaderService = activityLoaderService;
        }

        public CrossDomainImageData GetIcon(string activityTypeName)
        {
            // An unknown type name gives a null type, so the method returns null and the icon
            // finder is never called.
            var type = _activityLoaderService.GetActivityType(activityTypeName);

            if (type != null)
            {
                return CrossDomainImageHelper.FromDrawingImage(_activityIconFinder.FindActivityIcon(type));
            }

            return null;
        }

        public bool HasCompatibleActivities(string activityDataId)
        {
            return _activityLoaderService.HasCompatibleActivities(activityDataId);
        }
    }
}
