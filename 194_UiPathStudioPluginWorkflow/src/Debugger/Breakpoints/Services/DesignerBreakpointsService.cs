/*
 * Handles breakpoint requests for an open workflow designer. Each method runs its work through the
 * dispatcher service. It looks up the designer by workflow id, reads its
 * IDocumentBreakpointsService, and calls the matching document-level operation. If there is no
 * designer or no service, the null-conditional chain turns the call into a no-op. The caller then
 * gets an empty Void, or a null array, state or breakpoint.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Models;
using UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Debugger.Breakpoints.Services;

[ExcludeFromCodeCoverage]
internal sealed class DesignerBreakpointsService(IDesignerRepository workflowRepository, IDispatcherService dispatcherService) :
    IDesignerBreakpointsProjectEndpoint, IDesignerBreakpointsService
{
    public Task<Void> SetBreakpoints(string workflowId, IReadOnlyCollection<Breakpoint> breakpoints) => dispatcherService.InvokeAsync(() =>
    {
        // This is a direct cast. A null designer passes through as null, but a non-null designer
        // that is not an IServiceContainer throws.
        var designer = (IServiceContainer)workflowRepository.TryGetDesigner(workflowId);
        designer?.GetService<IDocumentBreakpointsService>()?.SetBreakpoints(breakpoints);

        return Task.FromResult(new Void());
    });

    public Task<Breakpoint[]> UpdateBreakpoints(string workflowId) => dispatcherService.InvokeAsync(() =>
    {
        var designer = (IServiceContainer)workflowRepository.TryGetDesigner(workflowId);
        // ToArray runs inside the dispatcher call, so the breakpoints are read there. The result
        // is null when the designer or service is missing.
        var result = designer?.GetService<IDocumentBreakpointsService>()?.UpdateBreakpoints().ToArray();

        return Task.FromResult(result);
    });

    public Task<Void> ToggleBreakpoint(string workflowId) => dispatcherService.InvokeAsync(() =>
    {
        var designer = (IServiceContainer)workflowRepository.TryGetDesigner(workflowId);
        designer?.GetService<IDocumentBreakpointsService>()?.ToggleBreakpointAtSelectedLocation();

        return Task.FromResult(new Void());
    });

    public Task<Void> SetBreakpointState(string workflowId, bool state) => dispatcherService.InvokeAsync(() =>
    {
        var designer = (IServiceContainer)workflowRepository.TryGetDesigner(workflowId);
        designer?.GetService<IDocumentBreakpointsService>()?.SetBreakpointStateAtSelectedLocation(state);

        return Task.FromResult(new Void());
    });

    public Task<bool?> GetBreakpointState(string workflowId) => dispatcherService.InvokeAsync(() =>
    {
        var designer = (IServiceContainer)workflowRepository.TryGetDesigner(workflowId);
        // The fallback gives a completed task holding null, so callers always get a task to await.
        return designer?.GetService<IDocumentBreakpointsService>()?.GetBreakpointStateAtSelectedLocation() ?? Task.FromResult((bool?)null);
    });

    public Task<Breakpoint> EditBreakpoint(string workflowId, Breakpoint breakpoint) => dispatcherService.InvokeAsync(() =>
    {
        var designer = (IServiceContainer)workflowRepository.TryGetDesigner(workflowId);
        // Same fallback as above: a missing designer or service gives a completed task holding a
        // null breakpoint.
        return designer?.GetService<IDocumentBreakpointsService>()?.EditBreakpoint(breakpoint) ?? Task.FromResult((Breakpoint)null);
    });
}
