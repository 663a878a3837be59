/*
 * Serves the project import schema: a list of supported schema version strings and, for a chosen
 * version, the schema packaged as a zip file. Both actions delegate to the schema service. The
 * class-level response types and the plain user policy apply to both actions.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;

namespace UiPath.TestManagementHub.ProjectMigration.Controllers;

[ApiController]
[UiAuthorize("IsUser")]
[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/migration/schema")]
[OAuthAuthorize("TM.Users")]
[ProducesResponseType(200)]
[ProducesResponseType(401)]
[ProducesResponseType(500)]
[EndpointSeverity(Severity.Basic, logParameters: true)]
public class ProjectMigrationSchemaController : AuthorizableControllerBase<ProjectMigrationSchemaController>
{
    private readonly IProjectMigrationSchemaService _schemaService;

    public ProjectMigrationSchemaController(ILogger<ProjectMigrationSchemaController> logger, IProjectMigrationSchemaService schemaService) : base(logger)
    {
        _schemaService = schemaService;
    }

    [HttpGet("versions")]
    public ActionResult<IEnumerable<string>> GetSupportedVersions()
    {
        var versions = _schemaService.GetSupportedVersions();
        return Ok(versions);
    }

    [HttpGet("{schemaVersion}")]
    public async Task<ActionResult> GetProjectImportSchema(string schemaVersion)
    {
        var schema = await _schemaService.GetProjectImportSchemaAsync(schemaVersion);
        // The version is inserted with the invariant culture, so a schemaVersion of "2.1" yields
        // the download name tm_import_schema_version_2.1.zip regardless of the server locale.
        return new FileContentResult(schema, "application/zip")
        {
            FileDownloadName = string.Format(CultureInfo.InvariantCulture, "tm_import_schema_version_{0}.zip", schemaVersion)
        };
    }
}
