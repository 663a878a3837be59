using System.Activities;

namespace UiPath.Studio.Plugin.Workflow
{
    /// <summary>Writes an activity builder as a workflow's XAML.</summary>
    public interface IWorkflowXamlWriter
    {
        void SaveToFile(string fileName, ActivityBuilder activityBuilder);

        string SaveAsString(ActivityBuilder activityBuilder);
    }
}
