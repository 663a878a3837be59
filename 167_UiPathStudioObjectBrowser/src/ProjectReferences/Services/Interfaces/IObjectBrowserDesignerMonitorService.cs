using System.Activities.Presentation.Services;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.ObjectBrowser.ProjectReferences.Services.Interfaces
{
    /// <summary>
    /// The designer behavior that runs after each model change and asks for a references refresh when
    /// the change touches activities with object references.
    /// </summary>
    public interface IObjectBrowserDesignerMonitorService : ICustomDesignerBehavior<ModelChangedEventArgs>
    {
    }
}
