/*
 * An internal interface that lets designer code look up Data Service entities by id. Implementers
 * must supply GetEntityByIdAsync. GetEntityByIdWithRefsAsync has a default body built on top of
 * that single lookup.
 */
using System.Activities.DesignViewModels;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DataService.Core.Models;

namespace System.Activities.ViewModels.Interfaces;

/// <summary>
/// Allows designer code to request Data Service entities.
/// </summary>
internal interface IViewModelDataServiceExportedService
{
    /// <summary>
    /// Gets the entity with the specified id.
    /// </summary>
    /// <param name="id">Id of the entity to retrieve.</param>
    /// <returns>The requested entity.</returns>
    ValueTask<GetEntityResult> GetEntityByIdAsync(Guid id, CancellationToken cancellationToken = default);

    /// <summary>
    /// By default the result is assembled from the plain lookup. The container holds only the
    /// fetched entity and never any choice sets. An implementation that can resolve referenced
    /// entities would need to override this member.
    /// </summary>
    ValueTask<GetEntityWithRefsResult> GetEntityByIdWithRefsAsync(Guid id, CancellationToken cancellationToken = default)
    {
        async ValueTask<GetEntityWithRefsResult> Execute()
        {
            var result = await GetEntityByIdAsync(id, cancellationToken);
            // The null-conditional chain turns a null result or a null Result into a null entity,
            // which yields an empty Entities array. In that case ErrorCode falls back to 0.
            var entity = result?.Result?.Entity;
            return new GetEntityWithRefsResult
            {
                Entity = entity,
                Container = new EntitiesContainer
                {
                    Entities = entity != null
                        ? new[] { entity }
                        : Array.Empty<Entity>(),
                    ChoiceSets = Array.Empty<ChoiceSet>()
                },
                ErrorCode = result?.ErrorCode ?? 0,
                ErrorMessage = result?.ErrorMessage
            };
        }

        return Execute();
    }
}

internal record GetEntityWithRefsResult
{
    public Entity Entity { get; init; }

    public EntitiesContainer Container { get; init; }

    public int ErrorCode { get; init; }

    public string ErrorMessage { get; init; }
}
