/*
 * Adapts the view-model IBusyService for one activity onto the IDesignerBusyService found in that
 * activity's editing context. When no such service is found, each call becomes a no-op that
 * returns an empty disposable or a completed task.
 */
using System.Activities.Presentation.Model;
using System.Activities.ViewModels.Interfaces;
using Nito.Disposables;
using BusyKind = System.Activities.ViewModels.Interfaces.BusyKind;
using IBusyService = System.Activities.ViewModels.Interfaces.IBusyService;

namespace UiPath.Studio.Plugin.Workflow.Services;

public class DesignerBusyServiceWrapper : IBusyService
{
    public delegate IBusyService Factory(ModelItem activity);

    private readonly ModelItem _modelItem;
    private readonly IDesignerBusyService _busyService;

    public DesignerBusyServiceWrapper(ModelItem activity)
    {
        _modelItem = activity;
        _busyService = activity.GetEditingContext()?.Services?.GetService<IDesignerBusyService>();
    }

    public ValueTask<IAsyncDisposable> BeginAsync(BusyOptions options)
    {
        if (_busyService is null)
        {
            return ValueTask.FromResult<IAsyncDisposable>(new AsyncDisposable(() => ValueTask.CompletedTask));
        }
        // Top starts a busy scope tied to this model item and Wide starts one without an item. Any
        // other kind gets a do-nothing disposable, so callers can dispose the result in every
        // case.
        return options.Kind switch
        {
            BusyKind.Top => new ValueTask<IAsyncDisposable>(_busyService.BeginAsync(_modelItem)),
            BusyKind.Wide => new ValueTask<IAsyncDisposable>(_busyService.BeginAsync()),
            _ => ValueTask.FromResult<IAsyncDisposable>(new AsyncDisposable(() => ValueTask.CompletedTask))
        };
    }

    public ValueTask TryUpdateAsync(string message)
    {
        if (_busyService is null)
        {
            return ValueTask.CompletedTask;
        }
        return new ValueTask(_busyService.TryUpdateAsync(_modelItem, message));
    }

    public async ValueTask ForceFinishAsync()
    {
        if (_busyService is null)
        {
            return;
        }
        await _busyService.ForceFinishAsync(_modelItem);
    }
}
