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

        /// <summary>
        /// The $top of the query, if it has one.
        /// </summary>
        int? Top => ODataQueryOptions?.Top?.Value;

        /// <summary>
        /// The $skip of the query, if it has one.
        /// </summary>
        int? Skip => ODataQueryOptions?.Skip?.Value;
    }

    /// <summary>
    /// The OData query of a list of TEntity keyed by long ids.
    /// </summary>
    public interface IQueryOptions<TEntity> : IQueryOptions<TEntity, long>
    {
    }
}
