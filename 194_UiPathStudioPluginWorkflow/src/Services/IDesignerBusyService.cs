/*
 * Disposable contract for marking the designer, or a single model item, as busy. Each BeginAsync
 * overload yields an asynchronously disposable handle, and an item's busy state can be
 * force-finished or have its message updated.
 */
using System;
using System.Activities.Presentation.Model;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    public interface IDesignerBusyService : IDisposable
    {
        Task<IAsyncDisposable> BeginAsync(ModelItem modelItem);

        Task<IAsyncDisposable> BeginAsync();

        Task ForceFinishAsync(ModelItem modelItem);

        Task TryUpdateAsync(ModelItem modelItem, string message);
    }
}
