/*
 * Binds project search under api/search/project/{projectId} to API version 1.0, running
 * ApiSunsetFilterAttribute from dependency injection; all behavior comes from
 * ProjectSearchControllerBase.
 */
using Asp.Versioning;

using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;

using UiPath.TestManagementHub.Search.Services;
using UiPath.TestManagementHub.WebApiCommon.Attributes;

namespace UiPath.TestManagementHub.Search.Controllers.V1
{
    [ApiVersion("1.0")]
    [Route("api/search/project/{projectId}")]
    [ServiceFilter(typeof(ApiSunsetFilterAttribute))]
    public class ProjectSearchController : ProjectSearchControllerBase
    {
        /// <summary>
        /// Only forwards the read service and typed logger to the base.
        /// </summary>
        public ProjectSearchController(ISearchServiceRead searchServiceRead, ILogger<ProjectSearchController> logger) : base(searchServiceRead, logger)
        {
        }
    }
}
