/*
 * Two flags that shape the publish UI; the interactive-activities warning is on by default.
 */
namespace UiPath.Studio.Plugin.Workflow.Publish
{
    public class PublishUiSettings
    {
        public bool VersionIsReadOnly { get; set; }
        public bool ShowInteractiveActivitiesWarning { get; set; } = true;
    }
}
