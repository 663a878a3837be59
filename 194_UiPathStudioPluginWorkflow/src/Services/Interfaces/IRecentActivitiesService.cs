/*
 * Extends the activities service with adding a recent activity, and adds an overload of
 * SetAllowedActivities that has no maximum count.
 */
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.Toolbox;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    interface IRecentActivitiesService : IActivitiesService
    {
        void AddRecent(ActivityModel newActivity);

        void SetAllowedActivities(IReadOnlyCollection<ActivityModel> allowedActivities);
    }
}
