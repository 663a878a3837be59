using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.UserManagement.Services;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using ObsoleteAttribute = System.ObsoleteAttribute;

namespace UiPath.TestManagementHub.UserManagement.Controllers;

/// <summary>
/// Access uses the "IsUser" policy rather than the UiAuthorize and OAuth checks the other
/// controllers use.
/// </summary>
[ApiController]
[Authorize(Policy = "IsUser")]
[ProducesResponseType(401)]
[ProducesResponseType(500)]
[Route("api/[controller]")]
[EndpointSeverity(Severity.Important)]
public class ThirdPartyAuthController : AuthorizableControllerBase<ThirdPartyAuthController>
{
    private readonly IThirdPartyAuthService _tokensService;

    public ThirdPartyAuthController(ILogger<ThirdPartyAuthController> logger, IThirdPartyAuthService tokensService) : base(logger)
    {
        // Unlike the other controllers, no null check is made here, so a missing service only
        // fails when an action calls it.
        _tokensService = tokensService;
    }

    /// <summary>
    /// This is implemented to generate tokens and secure requests done by webhmis
    /// for communication with test automation backend.
    /// </summary>
    /// <returns>Tokens</returns>
    [HttpGet("tokenForApplicationId")]
    [Obsolete("This API will be replaced with IS generated tokens")]
    [Description("Used by TaskCapture to generate tokens")]
    [TaskCaptureUsage]
    public ActionResult<ApplicationTokenDto> GetTokenForApplication(Guid application)
    {
        // Returned directly, so the DTO is implicitly converted to the ActionResult.
        return _tokensService.ObtainApplictionToken(application);
    }

    /// <summary>
    /// This is implemented to generate tokens and secure requests done by webhmis
    /// for communication with test automation backend.
    /// </summary>
    /// <returns>Application data</returns>
    [HttpGet("applicationDiscovery")]
    [Obsolete("This API will no longer be required for IS generated tokens")]
    [Description("Used by TaskCapture to generate tokens")]
    [TaskCaptureUsage]
    public ActionResult<IEnumerable<ApplicationDto>> GetApplications()
    {
        // Wrapped in Ok because an IEnumerable interface can't be implicitly converted to
        // ActionResult.
        return Ok(_tokensService.GetApplications());
    }
}
