namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces
{
    /// <summary>
    /// Used to provide the activity icon.
    /// </summary>
    public interface IActivityIconService
    {
        /// <summary>
        /// Gets the activity icon.
        /// </summary>
        /// <param name="activityTypeName">Name of activity type.</param>
        /// <returns>The activity icon; <c>null</c> if not found.</returns>
        CrossDomainImageData GetIcon(string activityTypeName);
    }
}
