using Microsoft.AspNetCore.OData.Query;

namespace UiPath.Orchestrator.Application.OData
{
    /// <summary>
    /// The OData query of a request, as the web layer hands it to the services.
    /// </summary>
    public class QueryOptions<TEntity, TKey> : IQueryOptions<TEntity, TKey>
    {
        public QueryOptions(ODataQueryOptions<TEntity> oDataQueryOptions)
        {
            ODataQueryOptions = oDataQueryOptions;
        }

        public ODataQueryOptions<TEntity> ODataQueryOptions { get; }
    }
}
