/*
 * Exposes credential store hosts as an OData resource with list, single-item, create, update and
 * delete actions, each delegating to the injected host service. Every action needs the settings
 * OAuth scope set on the class, plus a per-action Settings permission in platform scope, and the
 * three write actions also carry audit attributes. Reads shape the service result with the
 * incoming OData query options before returning it. Writes pass the body or key straight through
 * and return a created or empty response.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNet.OData;
using Microsoft.AspNetCore.OData.Formatter;
using Microsoft.AspNetCore.OData.Query;
using Microsoft.AspNetCore.OData.Results;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;
using UiPath.Orchestrator.Application.Attributes;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.DataContracts;
using UiPath.Orchestrator.Application.Dto.CredentialStores;
using UiPath.Orchestrator.Web.Common.Attributes;
using UiPath.Orchestrator.Web.Common.Authorization;
using UiPath.Orchestrator.Web.Common.Controllers;
using UiPath.Orchestrator.Web.Common.Extensions;
using Abp.Domain.Uow;
using NSwag.Annotations;
using SwaggerResponseAttribute = Swashbuckle.AspNetCore.Annotations.SwaggerResponseAttribute;

namespace UiPath.Orchestrator.Web.Api.OData.Controllers
{
    [OAuthAuthorize("OR.Settings")]
    [InternalApi]
    public class CredentialStoreHostsController : BaseODataController
    {
        /// <summary>
        /// Injected service that performs every lookup and change; the controller keeps no other
        /// state.
        /// </summary>
        private readonly ICredentialStoreHostsService _credentialStoreHostsService;

        public CredentialStoreHostsController(ICredentialStoreHostsService credentialStoreHostsService)
        {
            _credentialStoreHostsService = credentialStoreHostsService;
        }

        /// <summary>
        /// Gets a list of credential store hosts
        /// </summary>
        [HttpGet]
        [Permissions("Settings.View", Scopes = AllowedScopes.PlatformScope)]
        [SwaggerResponse(200, null, typeof(ODataValue<IEnumerable<CredentialStoreHostDto>>))]
        public async Task<PageResult<CredentialStoreHostDto>> Get(ODataQueryOptions<CredentialStoreHostDto> queryOptions)
        {
            // Runs before the service call, so the query is checked before anything is fetched.
            EnsureValidQuery(queryOptions);
            // Converts the OData options into service query options keyed by long ids, the same
            // key type the other actions take from the URI; the true flag is passed through
            // unchanged.
            var queryResult = await _credentialStoreHostsService.FindAllAsync(QueryOptions<CredentialStoreHostDto, long>(queryOptions, true));
            // Applied to the returned data before paging, so expand handling covers the same items
            // that end up in the page result.
            PreserveOdataExpandMembers(queryOptions, queryResult.Data);

            // Wraps the service's data in an OData page result for the 200 response.
            return queryResult.ToPageResult();
        }

        /// <summary>
        /// Gets a specific credential store host by id
        /// </summary>
        [HttpGet]
        [Permissions("Settings.View", Scopes = AllowedScopes.PlatformScope)]
        [SwaggerResponse(200, null, typeof(CredentialStoreHostDto))]
        [OpenApiOperation("CredentialStoreHosts_GetById")]
        public async Task<IActionResult> Get([FromODataUri] long key, ODataQueryOptions<CredentialStoreHostDto> queryOptions)
        {
            // Fetches by the URI key, then applies the caller's query options to that single DTO
            // before it is returned with 200.
            var credentialStoreHostDto = await _credentialStoreHostsService.GetInstanceAsync(key);
            credentialStoreHostDto = ApplyQueryOptions(credentialStoreHostDto, queryOptions);

            return Ok(credentialStoreHostDto);
        }

        /// <summary>
        /// Creates a new credential store host
        /// </summary>
        [HttpPost]
        [ValidateModel]
        [Permissions("Settings.Create", Scopes = AllowedScopes.PlatformScope)]
        [SwaggerResponse(201, null, typeof(CredentialStoreHostDto))]
        [UiAudit(Component = AuditComponent.CredentialStoreHosts, Action = AuditAction.Create)]
        [UnitOfWork(isTransactional: false)]
        public async Task<IActionResult> Post([FromBody] CredentialStoreHostDto credentialStoreHostDto)
        {
            // The action is marked non-transactional, so the create runs without a wrapping
            // transaction; the DTO returned by the service, not the posted one, is sent back in
            // the 201 response.
            credentialStoreHostDto = await _credentialStoreHostsService.CreateAsync(credentialStoreHostDto);
            return Created(credentialStoreHostDto);
        }

        /// <summary>
        /// Edits an existing credential store host
        /// </summary>
        [HttpPut]
        [Permissions("Settings.Edit", Scopes = AllowedScopes.PlatformScope)]
        [SwaggerResponse(200)]
        [UiAudit(Component = AuditComponent.CredentialStoreHosts, Action = AuditAction.Modified)]
        public async Task<IActionResult> Put([FromODataUri] long key, [FromBody] CredentialStoreHostDto credentialStoreHostDto)
        {
            // The whole body DTO is handed to the service, and the 200 response carries no
            // content.
            await _credentialStoreHostsService.UpdateAsync(credentialStoreHostDto);

            return Ok();
        }

        /// <summary>
        /// Deletes an existing credential store host
        /// </summary>
        [HttpDelete]
        [Permissions("Settings.Delete", Scopes = AllowedScopes.PlatformScope)]
        [SwaggerResponse(204)]
        [UiAudit(Component = AuditComponent.CredentialStoreHosts, Action = AuditAction.Deleted)]
        public async Task<IActionResult> Delete([FromODataUri] long key, [FromQuery] bool? forceDelete = null)
        {
            // forceDelete is forwarded unchanged, including null when the query string omits it.
            await _credentialStoreHostsService.DeleteAsync(key, forceDelete);

            return Deleted();
        }
    }
}
