/*
 * Extends the activities service with adding and removing favorites; allowedInToolbox is false
 * when omitted.
 */
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Toolbox;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    interface IFavoriteActivitiesService : IActivitiesService
    {
        void AddFavorite(ActivityModel newActivity, bool allowedInToolbox = false);

        void RemoveFavorite(ActivityModel oldActivity);
    }
}
