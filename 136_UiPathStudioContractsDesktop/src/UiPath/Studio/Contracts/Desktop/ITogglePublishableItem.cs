using UiPath.Project.ProjectData.Metadata;

namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>
    /// A project file that can be kept out of the published package (and out of validation).
    /// </summary>
    public interface ITogglePublishableItem
    {
        bool IsIgnored { get; }

        void SetPublishableStatus(EditingStatus status);

        /// <summary>Flips the file between published and kept out.</summary>
        void ExecuteTogglePublishable();
    }
}
