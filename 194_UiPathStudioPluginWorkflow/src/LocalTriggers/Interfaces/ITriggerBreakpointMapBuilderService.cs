using System.Collections.Generic;
using UiPath.Studio.Plugin.Workflow.LocalTriggers.Models;
using UiPath.WorkflowProcessor.Common.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.LocalTriggers.Interfaces
{
    /// <summary>
    /// Maps the breakpoints of the trigger workflows onto the activities of the main workflow
    /// generated from them, so that a run of the generated workflow stops where the user set them.
    /// </summary>
    public interface ITriggerBreakpointMapBuilderService
    {
        void MapBreakpoints(WorkflowDocumentInfo workflow, string generatedMainAbsolutePath);

        void ClearBreakpoints();

        List<BreakpointMapping> GetBreakpoints();
    }
}
