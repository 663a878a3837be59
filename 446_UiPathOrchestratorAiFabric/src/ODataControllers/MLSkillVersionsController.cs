/*
 * OData endpoint listing the versions of one ML skill. The incoming OData query is wrapped in
 * AiFabricQueryOptions and passed, with the current UI cancellation token, to the skills service.
 * The returned list and total count become an OData page result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNet.OData;
using Microsoft.AspNetCore.OData.Formatter;
using Microsoft.AspNetCore.OData.Results;
using Microsoft.AspNetCore.OData.Query;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;
using UiPath.Orchestrator.AiFabric.Model;
using UiPath.Orchestrator.AiFabric.Services;
using Abp.Domain.Uow;
using UiPath.Orchestrator.Core.Providers;
using UiPath.Orchestrator.Web.Common.Attributes;
using UiPath.Orchestrator.Web.Common.Authorization;
using UiPath.Orchestrator.Web.Common.Controllers;

namespace UiPath.Orchestrator.AiFabric.ODataControllers
{
    /// <summary>
    /// Access needs the OR.ML OAuth authorization and, per action, the MLSkills.View permission at
    /// folder scope; ABP's unit of work is non-transactional here.
    /// </summary>
    [OAuthAuthorize("OR.ML")]
    [InternalApi]
    [UnitOfWork(false)]
    public class MLSkillVersionsController : BaseODataController
    {
        private readonly IMLSkillsService _mlSkillsService;

        public MLSkillVersionsController(IMLSkillsService mlSkillsService)
        {
            _mlSkillsService = mlSkillsService;
        }

        [HttpGet]
        [Permissions("MLSkills.View", Scopes = AllowedScopes.Folder)]
        [SwaggerResponse(200, Type = typeof(ODataValue<IEnumerable<MLSkillVersionDto>>))]
        public async Task<PageResult<MLSkillVersionDto>> GetMLSkillVersions([FromODataUri] string mlSkillId, ODataQueryOptions<MLSkillVersionDto> queryOptions)
        {
            // The service reads page number, page size and sort fields from these wrapped options.
            var queryOptionsIgnoreCase = new AiFabricQueryOptions(queryOptions);
            
            (IList<MLSkillVersionDto> mlPackageVersions, long? totalCount) = await _mlSkillsService.GetMLSkillVersionsAsync(
                mlSkillId,
                queryOptionsIgnoreCase,
                UiCancellationTokenProvider.Current);

            // The service may hand back a null list when AI Fabric sends no data, so it is
            // replaced with an empty one. No next-page link is given, and a null count passes
            // through unchanged.
            return new PageResult<MLSkillVersionDto>(mlPackageVersions ?? new List<MLSkillVersionDto>(), null, totalCount);
        }
    }
}
