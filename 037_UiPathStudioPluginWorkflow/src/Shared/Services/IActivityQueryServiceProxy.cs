using System.Windows.Media;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services
{
    public interface IActivityQueryServiceProxy
    {
        /// <summary>
        /// Gets the activity icon.
        /// </summary>
        /// <param name="activityClassName">Name of the activity class.</param>
        /// <returns>The activity icon as a readonly <see cref="DrawingImage" />.</returns>
        DrawingImage GetIcon(string activityClassName);

        /// <summary>
        /// Looks up the icon by the activity's full type name instead of its class name.
        /// </summary>
        DrawingImage GetIconFromFullyType(string activityFullType);

        /// <summary>
        /// Indicates whether this activity has compatible activities or not.
        /// </summary>
        /// <param name="activityDataId">TemplateName of this activity.</param>
        /// <returns>True if there are other activities with same template, false otherwise.</returns>
        bool HasCompatibleActivities(string activityDataId);
    }
}
