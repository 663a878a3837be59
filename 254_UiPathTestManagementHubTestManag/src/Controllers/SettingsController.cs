/*
 * Lets tenant administrators read and write settings by key through an unversioned route. The UI
 * admin policy and the Forbidden-scope OAuth attribute on the class cover both actions. Reads go
 * through the setting service and then the masking service before anything is returned. Writes map
 * the body into a SetSetting command, add the route key and the caller's tenant, and pass it to
 * the service.
 */
using System;
using System.Threading.Tasks;
using Asp.Versioning;
using AutoMapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.Common.Security;

namespace UiPath.TestManagementHub.TestManagement.Controllers
{
    [ApiVersionNeutral]
    [Route("api/settings")]
    [ApiController]
    [ProducesResponseType(401)]
    [ProducesResponseType(400)]
    [ProducesResponseType(500)]
    [UiAuthorize(TMHPolicies.TmhPolicyIsAdmin)]
    [OAuthAuthorize(OAuthScopeNames.Forbidden)]
    [EndpointSeverity(Severity.WriteEvents_Unfiltered)]
    public class SettingsController : AuthorizableControllerBase<SettingsController>
    {
        private readonly ISettingService _settingService;
        private readonly IMapper _mapper;
        private readonly IOperationContextAccessor _operationContextAccessor;
        private readonly IMaskingService _maskingService;

        public SettingsController(ILogger<SettingsController> logger, ISettingService settingService, 
            IMapper mapper, IOperationContextAccessor operationContextAccessor, IMaskingService maskingService) : base(logger)
        {
            // Each dependency is checked at construction, so a missing registration fails when the
            // controller is created instead of on first use.
            _settingService = settingService ?? throw new ArgumentNullException(nameof(settingService));
            _mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
            _operationContextAccessor = operationContextAccessor  ?? throw new ArgumentNullException(nameof(operationContextAccessor));
            _maskingService = maskingService ?? throw new ArgumentNullException(nameof(maskingService));
        }

        /// <summary>
        /// Gets a setting by its unique key.
        /// </summary>
        [HttpGet("{key}")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(404)]
        public async Task<ActionResult<SettingDto>> GetByKey(string key)
        {
            // Keys are trimmed, so " theme " and "theme" reach the service the same way; a null
            // key passes through as null.
            var setting = await _settingService.GetAsync(key?.Trim());
            // Masking runs on every read before the value leaves the controller, so the client
            // only receives the masked form of the setting.
            var maskedSetting = _maskingService.Mask(setting);
            return Ok(maskedSetting);
        }

        /// <summary>
        /// Sets a setting.
        /// </summary>
        [HttpPost("{key}")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        public async Task<ActionResult<SettingDto>> Set(
            [FromRoute] string key,
            [FromBody] SetSettingRequestModel setSettingRequest)
        {
            var setSetting = _mapper.Map<SetSetting>(setSettingRequest);
            // The key comes only from the route and overrides anything the mapper may have set
            // from the body.
            setSetting.Key = key?.Trim();
            // If there is no operation context the ?. yields null and the setting is sent with no
            // tenant.
            setSetting.TenantId = _operationContextAccessor.OperationContext?.TenantKey;
            await _settingService.SetSettingAsync(setSetting);
            // Returns 204 without echoing the stored setting, so a caller must read it back
            // through GetByKey to see the result.
            return NoContent();
        }
    }
}
