/*
 * OData endpoints for ML skills: a paged, filtered list and a lookup by key. Both delegate to the
 * skills service with the current UI cancellation token; the list action first wraps its OData
 * query in AiFabricQueryOptions.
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
using NSwag.Annotations;
using SwaggerResponseAttribute = Swashbuckle.AspNetCore.Annotations.SwaggerResponseAttribute;
using UiPath.Orchestrator.Core.Providers;
using UiPath.Orchestrator.Web.Common.Attributes;
using UiPath.Orchestrator.Web.Common.Authorization;
using UiPath.Orchestrator.Web.Common.Controllers;

namespace UiPath.Orchestrator.AiFabric.ODataControllers
{
    [OAuthAuthorize("OR.ML")]
    [InternalApi]
    [UnitOfWork(false)]
    public class MLSkillsController : BaseODataController
    {
        private readonly IMLSkillsService _mlSkillsService;

        public MLSkillsController(IMLSkillsService mlSkillsService)
        {
            _mlSkillsService = mlSkillsService;
        }

        [HttpGet]
        [Permissions("MLSkills.View", Scopes = AllowedScopes.Folder)]
        [SwaggerResponse(200, Type = typeof(ODataValue<IEnumerable<MLSkillDto>>))]
        public async Task<PageResult<MLSkillDto>> Get(ODataQueryOptions<MLSkillDto> queryOptions)
        {
            // The service reads name, page number, page size and sort fields from the wrapped
            // options.
            var queryOptionsIgnoreCase = new AiFabricQueryOptions(queryOptions);

            (IList<MLSkillDto> mlSkills, long? totalCount) =
                await _mlSkillsService.GetMLSkillsAsync(queryOptionsIgnoreCase, UiCancellationTokenProvider.Current);

            // A null list becomes empty and no next link is set. The total count comes straight
            // from the service, which gives 0 when AI Fabric returned no response at all.
            return new PageResult<MLSkillDto>(mlSkills ?? new List<MLSkillDto>(), null, totalCount);
        }

        [HttpGet]
        [Permissions("MLSkills.View", Scopes = AllowedScopes.Folder)]
        [SwaggerResponse(200, Type = typeof(MLSkillDto))]
        [OpenApiOperation("MLSkills_GetByKey")]
        public async Task<IActionResult> Get([FromODataUri] string key)
        {
            // Key is the skill id taken from the OData URI. Whatever the service returns, null
            // included, is passed to Ok as is.
            var mlSkill = await _mlSkillsService.GetMLSkillByIdAsync(key, UiCancellationTokenProvider.Current);

            return Ok(mlSkill);
        }
    }
}
