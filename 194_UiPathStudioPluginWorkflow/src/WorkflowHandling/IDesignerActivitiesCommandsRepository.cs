using System.Collections.Generic;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling
{
    /// <summary>
    /// Commands that a feature offers on the activities of a designer (on its context menu).
    /// </summary>
    public interface IDesignerActivitiesCommandsRepository
    {
        /// <summary>The commands for the designer's workflow; none when the feature offers none there.</summary>
        IReadOnlyCollection<ButtonDescription> EnumerateCommands(IWorkflowDesigner workflowDesigner);
    }
}
