#if !ODATA7
using System.Collections.Generic;
using Abp.Runtime.Session;
using Microsoft.AspNetCore.OData.Extensions;
using Microsoft.AspNetCore.OData.Query;
using Microsoft.AspNetCore.OData.Routing.Controllers;
#endif

namespace UiPath.Orchestrator.Web.Common.Controllers
{
    /// <summary>
    /// Base of the OData API controllers. A part that routes with the 7.x OData package's attributes
    /// (ODATA7) takes the plain API controller base: the build's OData package is 9.x.
    /// </summary>
#if ODATA7
    public abstract class BaseODataController : UiApiController
#else
    public abstract class BaseODataController : ODataController
#endif
    {
#if !ODATA7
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
#endif
    }
}
