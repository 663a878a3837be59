/*
 * View model for a workflow fix panel, with a settable visibility flag and disposal.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.Autopilot.WorkflowFix.Interfaces;

internal interface IWorkflowFixPanelViewModel : IDisposable
{
    bool IsVisible { get; set; }
}
