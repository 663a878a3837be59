/*
 * Serves read-only endpoints under api/serverinfo that are anonymous, version-neutral and exempt
 * from maintenance mode. Get reports the version of the assembly running this controller as a
 * ServerInfo. PublicConfig looks up one public configuration value through the injected reader
 * service. GetShieldVersion wraps the same assembly version in badge data. The last two endpoints
 * are hidden from API explorer output, and the controller keeps no state beyond the reader service
 * passed to its constructor.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System.Reflection;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Configuration.Services;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.WebApiCommon.Maintenance.Filters;

namespace UiPath.TestManagementHub.WebAPI.Controllers
{
    [ApiVersionNeutral]
    [Route("api/serverinfo")]
    [ApiController]
    [MaintenanceExempt]
    [AllowAnonymous]
    [EndpointSeverity(Severity.Response, true)]
    public class ServerInfoController : AuthorizableControllerBase<ServerInfoController>
    {
        private readonly IPublicConfigurationReaderService _readPublicConfigs;

        public ServerInfoController(
            ILogger<ServerInfoController> logger,
            IPublicConfigurationReaderService readPublicConfigs) : base(logger)
        {
            _readPublicConfigs = readPublicConfigs;
        }

        /// <summary>Gets service information.</summary>
        [HttpGet]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [StudioUsage]
        public ServerInfo Get()
        {
            var assembly = Assembly.GetExecutingAssembly();
            var version = assembly.GetName().Version;
            return new ServerInfo(version.ToString()!, "Server", "OK");
        }

        /// <summary>Gets the public configuration parameter with the specified key.</summary>
        /// <param name="key">The key of the parameter.</param>
        /// <returns>The configuration parameter with the specified key.</returns>
        [HttpGet("publicconfig")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ApiExplorerSettings(IgnoreApi = true)]
        public object PublicConfig(string key)
        {
            // The key is trimmed before the lookup, so a key sent as " x " is looked up as "x",
            // and a null key stays null. The result is wrapped, so the body is always an object
            // with a single value property.
            return new { value = _readPublicConfigs.GetConfig(key?.Trim()) };
        }

        /// <summary>Gets the currently deployed server version.</summary>
        /// <param name="label">The label on the left hand side of shield.</param>
        /// <param name="color">The color on the right hand side of shield.</param>
        /// <returns>Shield data with the version.</returns>
        [HttpGet("shieldversion")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ApiExplorerSettings(IgnoreApi = true)]
        public object GetShieldVersion(string label, string color)
        {
            // Only the colour gets a default; a missing label is passed through as null.
            color = color ?? "brightgreen";

            var assembly = Assembly.GetExecutingAssembly();
            var version = assembly.GetName().Version;
            // Ok wraps the anonymous object in a 200 result. Unlike Get, version is passed here as
            // the Version object rather than as its string form.
            return Ok(new { schemaVersion = 1, color, label, version });
        }

    }
    public class ServerInfo
    {
        /// <summary>
        /// These JsonProperty names give the lowercase keys version, type and status when
        /// Newtonsoft.Json serializes the object.
        /// </summary>
        [JsonProperty("version")]
        public string Version { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        public ServerInfo(string version, string type, string status)
        {
            Version = version;
            Type = type;
            Status = status;
        }
    }
}
