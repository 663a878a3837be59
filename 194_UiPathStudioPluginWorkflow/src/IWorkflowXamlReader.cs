using System.Activities;

namespace UiPath.Studio.Plugin.Workflow
{
    /// <summary>Reads a workflow's XAML into an activity builder.</summary>
    public interface IWorkflowXamlReader
    {
        ActivityBuilder LoadFromFile(string file);

        ActivityBuilder LoadFromString(string content);
    }
}
