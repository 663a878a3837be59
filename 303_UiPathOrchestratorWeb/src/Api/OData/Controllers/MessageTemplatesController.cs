/*
 * Exposes message templates over OData to callers with the administration scope on standard
 * deployments. Reads wrap the client's OData options into a service query and return the result as
 * a page. Updates pass the route key and request body to the same service, which handles lookup
 * and persistence.
 */
namespace UiPath.Orchestrator.Web.Api.OData.Controllers;

using System.Collections.Generic;
using System.Threading.Tasks;
using Application;
using Application.Attributes;
using Application.Configuration;
using Application.Dto;
using Application.Interfaces;
using Application.OData;
using DataContracts;
using Microsoft.AspNet.OData;
using Microsoft.AspNetCore.OData.Formatter;
using Microsoft.AspNetCore.OData.Query;
using Microsoft.AspNetCore.OData.Results;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;
using UiPath.Orchestrator.Web.Common.Attributes;
using UiPath.Orchestrator.Web.Common.Authorization;
using UiPath.Orchestrator.Web.Common.Controllers;
using UiPath.Orchestrator.Web.Common.Extensions;

/// <summary>
/// These three attributes sit on the class, so they gate both the read and the update actions
/// below.
/// </summary>
[OAuthAuthorize("OR.Administration")]
[Permissions(Scopes = AllowedScopes.Orchestrator)]
[RequiresDeploymentType(DeploymentType.Standard)]
public class MessageTemplatesController : BaseODataController
{
    private readonly IMessageTemplatesService _templatesService;

    public MessageTemplatesController(IMessageTemplatesService templatesService)
    {
        this._templatesService = templatesService;
    }

    [HttpGet]
    [SwaggerResponse(200, Type = typeof(ODataValue<IEnumerable<MessageTemplateDto>>))]
    public async Task<PageResult<MessageTemplateDto>> Get(ODataQueryOptions<MessageTemplateDto> queryOptions)
    {
        // Wrapping the raw options in a string-keyed query object hands the client's filter, order
        // and paging choices to the service.
        var result = await this._templatesService.FindAllAsync(new QueryOptions<MessageTemplateDto, string>(queryOptions));
        // This runs on the fetched items before the page is built, so it works on exactly the rows
        // being returned.
        this.PreserveOdataExpandMembers(queryOptions, result.Data);
        return result.ToPageResult();
    }

    [HttpPut]
    [ValidateModel]
    [SwaggerResponse(200, Type = typeof(MessageTemplateDto))]
    [SwaggerResponse(400, "No message template was found with the given name.")]
    [UiAudit(Component = AuditComponent.MessageTemplate, Action = AuditAction.Update)]
    public async Task<IActionResult> Put([FromODataUri] string key, [FromBody] MessageTemplateDto messageTemplate)
    {
        // The key from the OData URI and the body go to the service together. The audit attribute
        // above tags this call as an update of a message template.
        await _templatesService.UpdateAsync(messageTemplate, key);
        return Ok();
    }
}
