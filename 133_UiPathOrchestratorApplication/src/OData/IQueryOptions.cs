using Microsoft.AspNetCore.OData.Query;

namespace UiPath.Orchestrator.Application.OData
{
    /// <summary>
    /// The OData query of a request for a list of TEntity (keyed by TKey), as the web layer hands
    /// it to the services.
    /// </summary>
    public interface IQueryOptions<TEntity, TKey>
    {
        ODataQueryOptions<TEntity> ODataQueryOptions { get; }
    }

    /// <summary>
    /// The OData query of a list of TEntity keyed by long ids.
    /// </summary>
    public interface IQueryOptions<TEntity> : IQueryOptions<TEntity, long>
    {
    }
}
