/*
 * Exposes this object to the designer as its IRequestAddActivityService. AddActivity first tries,
 * on the UI dispatcher, to run a search that executes a single result directly. If that does not
 * execute, it opens the command palette with the same search context. The Closed event forwards
 * subscriptions to the command service.
 */
using System;
using System.Activities.Presentation;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop.MVVM;
using UiPath.Studio.Plugin.Workflow.Contracts.Search;
using UiPath.Studio.Plugin.Workflow.Search;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling;

public sealed class RequestAddActivitySearchBehavior : DesignerContextServiceBehavior, IRequestAddActivityService, IRequestAddActivitySearchBehavior
{
    private readonly IAddActivitySearchCommandProjectService _addActivitySearchCommandService;
    private readonly IDispatcherService _dispatcherService;

    public RequestAddActivitySearchBehavior(IAddActivitySearchCommandProjectService addActivitySearchCommandService, IDispatcherService dispatcherService)
    {
        _addActivitySearchCommandService = addActivitySearchCommandService;
        _dispatcherService = dispatcherService;
    }

    protected override (Type, object) GetServiceDefinition(IDesignerOwner designerOwner)
    {
        // Registers this same instance under IRequestAddActivityService.
        return (typeof(IRequestAddActivityService), this);
    }

    async Task IRequestAddActivityService.AddActivity(ActivitySearchContext searchContext)
    {
        // The attempt runs through the dispatcher, and its boolean result chooses between
        // finishing here and falling back to the palette.
        var isExecuted = await _dispatcherService.InvokeAsync(() => _addActivitySearchCommandService.TryExecuteSingleResult(searchContext));

        if (!isExecuted)
        {
            await _addActivitySearchCommandService.OpenCommandPalette(searchContext);
        }
    }

    public event EventHandler<CloseEventArgs> Closed
    {
        // Handlers are attached directly to the command service's event, so this class keeps no
        // handler list of its own.
        add => _addActivitySearchCommandService.Closed += value;
        remove => _addActivitySearchCommandService.Closed -= value;
    }
}
