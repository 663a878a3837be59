/*
 * Base contract for activity lists: initialize them, restrict them to allowed activity models, and
 * read the current ones.
 */
using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.Toolbox;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    public interface IActivitiesService
    {
        void Initialize();

        /// <summary>
        /// maxActivities defaults to int.MaxValue, the largest int, when no cap is passed.
        /// </summary>
        void SetAllowedActivities(IReadOnlyCollection<ActivityModel> allowedActivities, int maxActivities = int.MaxValue);

        IReadOnlyCollection<ActivityModel> GetCurrentActivities();
    }
}
