/*
 * Abstract ASP.NET Core controller that declares four configuration endpoints for a connection,
 * all on the "{id}/configuration" route with GET, POST, PUT and DELETE. Each connector's subclass
 * implements them. GET, POST and PUT return a list of FormFieldDto, and DELETE returns no body.
 * POST and PUT take the body as a raw JObject, so the request has no fixed schema and the fields
 * are read by each implementation. The id arrives from the route as a Guid.
 */
using System;
using System.Threading.Tasks;
using AutoMapper;
using System.Collections.Generic;

using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Controllers;

namespace UiPath.TestManagementHub.Connectors.ConnectorContract
{
    [EndpointSeverity(Severity.INF, true)]
    public abstract class ConnectorControllerBase<T> : AuthorizableControllerBase<T>
    {

        /// <summary>
        /// Get credential for a given connection
        /// </summary>
        [HttpGet("{id}/configuration")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(401)]
        public abstract Task<ActionResult<IEnumerable<FormFieldDto>>> GetConfiguration([FromRoute(Name = "id")]Guid id);

        /// <summary>
        /// Save credential for a given connector
        /// </summary>
        [HttpPost("{id}/configuration")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(201)]
        [ProducesResponseType(401)]
        public abstract Task<ActionResult<IEnumerable<FormFieldDto>>> CreateConfiguration(
            [FromRoute(Name = "id")] Guid id,
            [FromBody] JObject configuration);

        /// <summary>
        /// Updates credential for a given connector
        /// </summary>
        [HttpPut("{id}/configuration")]
        [Consumes("application/json")]
        [Produces("application/json")]
        [ProducesResponseType(200)]
        [ProducesResponseType(401)]
        public abstract Task<ActionResult<IEnumerable<FormFieldDto>>> UpdateConfiguration(
            [FromRoute(Name = "id")] Guid id,
            [FromBody] JObject configuration);

        /// <summary>
        /// Delete configuration
        /// </summary>
        [HttpDelete("{id}/configuration")]
        [ProducesResponseType(204)]
        [ProducesResponseType(401)]
        public abstract Task<ActionResult> DeleteConfiguration([FromRoute(Name = "id")]Guid id);


        /// <summary>
        /// Derived controllers pass an ILogger of their own type T, which is handed straight to
        /// AuthorizableControllerBase.
        /// </summary>
        protected ConnectorControllerBase(
            ILogger<T> logger
        )
            : base(logger)
        {

        }
    }
}
