/*
 * Defines how callers read the current entities context, ask for a cancellable refresh, and
 * subscribe to changes of that context.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Entities.Models;

namespace UiPath.Studio.Entities.Desktop.Common.Services
{
    public interface IEntitiesService
    {
        bool SupportsEntities { get; }

        event EventHandler<IEntitiesContext> ContextChanged;

        Task<IEntitiesContext> GetContextAsync();

        Task RefreshAsync(CancellationToken cancellationToken = default);
    }
}
