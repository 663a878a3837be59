namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces
{
    /// <summary>
    /// Used to get the activities as xaml views that are used in workflows.
    /// </summary>
    public interface IActivityQueryService : IActivityIconService
    {
        /// <summary>
        /// Indicates whether this activity has compatible activities or not.
        /// </summary>
        /// <param name="activityDataId">TemplateName of this activity.</param>
        /// <returns>True if there are other activities with same template, false otherwise.</returns>
        bool HasCompatibleActivities(string activityDataId);
    }
}
