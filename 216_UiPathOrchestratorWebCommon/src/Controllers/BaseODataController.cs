using System.Collections.Generic;
using Abp.Runtime.Session;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.OData.Extensions;
using Microsoft.AspNetCore.OData.Query;
using Microsoft.AspNetCore.OData.Query.Validator;
using Microsoft.AspNetCore.OData.Routing.Controllers;
using UiPath.Orchestrator.Application.OData;

namespace UiPath.Orchestrator.Web.Common.Controllers
{
    /// <summary>
    /// Base of the OData API controllers.
    /// </summary>
    public abstract class BaseODataController : ODataController
    {
        /// <summary>
        /// The caller's session; the container sets it.
        /// </summary>
        public IAbpSession AbpSession { get; set; } = NullAbpSession.Instance;

        /// <summary>
        /// Has the response write the members that the request's $expand names, as the data holds
        /// them (the query was run by the service, not applied to the data here).
        /// </summary>
        protected void PreserveOdataExpandMembers<T>(ODataQueryOptions<T> queryOptions, IEnumerable<T> data)
        {
            var clause = queryOptions?.SelectExpand?.SelectExpandClause;
            if (clause != null && data != null)
            {
                HttpContext.ODataFeature().SelectExpandClause = clause;
            }
        }

        /// <summary>
        /// Rejects a query that the OData validation settings don't allow (an ODataException,
        /// answered with 400) before it reaches a service.
        /// </summary>
        protected void EnsureValidQuery<T>(ODataQueryOptions<T> queryOptions) =>
            queryOptions?.Validate(new ODataValidationSettings());

        /// <summary>
        /// The request's query as the services take it; validated here unless the caller already
        /// did.
        /// </summary>
        protected IQueryOptions<T, TKey> QueryOptions<T, TKey>(ODataQueryOptions<T> queryOptions, bool validated)
        {
            if (!validated)
            {
                EnsureValidQuery(queryOptions);
            }

            return new QueryOptions<T, TKey>(queryOptions);
        }

        /// <summary>
        /// One item with the request's $select and $expand: the query is validated and its
        /// selection written with the item.
        /// </summary>
        protected T ApplyQueryOptions<T>(T item, ODataQueryOptions<T> queryOptions)
        {
            EnsureValidQuery(queryOptions);
            PreserveOdataExpandMembers(queryOptions, new[] { item });
            return item;
        }

        /// <summary>
        /// The answer to a delete: 204 with no body.
        /// </summary>
        protected IActionResult Deleted() => NoContent();
    }
}
