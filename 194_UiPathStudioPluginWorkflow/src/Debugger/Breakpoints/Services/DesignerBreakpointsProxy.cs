/*
 * Sends breakpoint requests for a workflow id to an IDesignerBreakpointsProjectEndpoint through
 * the inherited RemoteExecute. It implements the same service contract as the in-process designer
 * service.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Models;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;
using UiPath.Studio.Project.Client.Ipc.Services;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Services;

internal sealed class DesignerBreakpointsProxy(IProjectProcessController appDomainController)
    : OneWayShellEndpointBase<IDesignerBreakpointsProjectEndpoint>(appDomainController), IDesignerBreakpointsService
{
    /// <summary>
    /// Each call wraps the endpoint method in a lambda and passes its own name through nameof.
    /// Operations with no result return Task&lt;Void&gt;, so every call can be awaited the same
    /// way.
    /// </summary>
    public Task<Void> SetBreakpoints(string workflowId, IReadOnlyCollection<Breakpoint> breakpoints) =>
        RemoteExecute(s => s.SetBreakpoints(workflowId, breakpoints), nameof(SetBreakpoints));

    public Task<Breakpoint[]> UpdateBreakpoints(string workflowId) =>
        RemoteExecute(s => s.UpdateBreakpoints(workflowId), nameof(UpdateBreakpoints));

    public Task<Void> ToggleBreakpoint(string workflowId) =>
        RemoteExecute(s => s.ToggleBreakpoint(workflowId), nameof(ToggleBreakpoint));

    public Task<Void> SetBreakpointState(string workflowId, bool state) =>
        RemoteExecute(s => s.SetBreakpointState(workflowId, state), nameof(SetBreakpointState));

    /// <summary>
    /// The nullable result lets the endpoint report that there is no state to give.
    /// </summary>
    public Task<bool?> GetBreakpointState(string workflowId) =>
        RemoteExecute(s => s.GetBreakpointState(workflowId), nameof(GetBreakpointState));

    public Task<Breakpoint> EditBreakpoint(string workflowId, Breakpoint breakpoint) =>
        RemoteExecute(s => s.EditBreakpoint(workflowId, breakpoint), nameof(EditBreakpoint));
}
