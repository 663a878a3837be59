/*
 * Manages directory connections, each tied to a partition, through create, list, get, update and
 * delete actions, plus two lookups for available connection types and their configuration. The
 * five actions that touch connections run their service work inside AuthorizePartitionAsync, so it
 * happens only after the PartitionValidation policy succeeds for the relevant partition. A
 * partition is named either by a global Guid sent by the caller or by the numeric PartitionId
 * stored on a connection; the base class turns the numeric form into the Guid before authorizing.
 * Results are mapped to DirectoryConnectionDto with AutoMapper before being returned.
 */
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Web.Application.Commands.DirectoryConnection;
using UiPath.IdentityServer.Web.Application.Dto;
using UiPath.IdentityServer.Web.Attributes;

namespace UiPath.IdentityServer.Web.Controllers.API
{
    [Route("api/[controller]")]
    [ApiController]
    [ValidateModel]
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class DirectoryConnectionController : PartitionAuthorizationBaseApiController
    {
        private readonly IDirectoryConnectionService _directoryConnectionService;

        public DirectoryConnectionController(
            IAuthorizationService authorizationService,
            IPartitionService partitionService,
            IDirectoryConnectionService directoryConnectionService,
            IMapper mapper) : base(authorizationService, partitionService, mapper)
        {
            _directoryConnectionService = directoryConnectionService;
        }

        [HttpPost]
        [SwaggerResponse(StatusCodes.Status201Created, "Success")]
        public async Task<ActionResult<DirectoryConnectionDto>> CreateConnection([FromBody] CreateDirectoryConnectionCommand command)
        {
            // The partition is looked up before authorizing, so an unknown global id yields 400
            // without any policy check.
            var dbPartition = await PartitionService.GetAsync(command.PartitionGlobalId);

            if (dbPartition == null)
            {
                return BadRequest();
            }

            var connection = Mapper.Map<DirectoryConnection>(command);
            // The command carries the global id, but the entity stores the numeric partition key,
            // so it is copied from the looked-up partition.
            connection.PartitionId = dbPartition.Id;
            // Creation runs inside the delegate, so nothing is stored unless the caller passes the
            // check for the partition's global id.
            var result = await AuthorizePartitionAsync(async () =>
            {
                var res = await _directoryConnectionService.CreateConnectionAsync(connection);
                var connectionDto = Mapper.Map<DirectoryConnectionDto>(res);
                // The Location header targets GetConnection with the id the service assigned.
                return CreatedAtAction("GetConnection", new { connectionId = res.Id }, connectionDto);
            }, dbPartition.GlobalId);
            return result;
        }

        [HttpGet("connections/{partitionGlobalId}")]
        public async Task<ActionResult<IEnumerable<DirectoryConnectionDto>>> GetConnections([FromRoute] Guid partitionGlobalId)
        {
            var result = await AuthorizePartitionAsync(async () =>
            {
                // Authorization comes first here and the lookup second, so a caller who fails the
                // check gets 401 even for an unknown partition id.
                var partition = await PartitionService.GetAsync(partitionGlobalId);
                if (partition == null)
                {
                    return BadRequest();
                }

                var connections = await _directoryConnectionService.GetConnectionsAsync(partition.Id);
                return Ok(Mapper.Map<IEnumerable<DirectoryConnectionDto>>(connections));
            }, partitionGlobalId);
            return result;
        }

        [HttpGet("{connectionId}")]
        public async Task<ActionResult<DirectoryConnectionDto>> GetConnection([FromRoute] long connectionId)
        {
            // The connection is loaded before authorizing because its PartitionId decides which
            // partition the check runs against; an unknown id yields 400.
            var connection = await _directoryConnectionService.GetConnectionAsync(connectionId);
            if (connection == null)
            {
                return BadRequest();
            }

            var result = await AuthorizePartitionAsync(async () =>
            {
                return Ok(Mapper.Map<DirectoryConnectionDto>(connection));
            }, connection.PartitionId);
            return result;
        }

        [HttpPut("{connectionId}")]
        public async Task<ActionResult<DirectoryConnectionDto>> UpdateConnection([FromRoute] long connectionId, [FromBody] UpdateDirectoryConnectionCommand command)
        {
            // This check uses the partition named in the request body, not yet the one the
            // connection belongs to; the comparison below ties the two together.
            var result = await AuthorizePartitionAsync(async () =>
            {
                var dbConnection = await _directoryConnectionService.GetConnectionAsync(connectionId);
                if (dbConnection == null)
                {
                    return BadRequest();
                }

                var dbPartition = await PartitionService.GetAsync(command.PartitionGlobalId);
                // Rejects a body whose partition differs from the connection's stored partition,
                // so being authorized for one partition does not allow editing a connection in
                // another by naming it in the body.
                if (dbPartition == null || dbPartition.Id != dbConnection.PartitionId)
                {
                    return BadRequest();
                }

                var connection = Mapper.Map<DirectoryConnection>(command);

                // Both the stored entity and the newly mapped values go to the service, which
                // returns the updated connection.
                var connectionResponse = await _directoryConnectionService.UpdateConnectionAsync(dbConnection, connection);

                var response = Mapper.Map<DirectoryConnectionDto>(connectionResponse);

                return Ok(response);
            }, command.PartitionGlobalId);
            return result;
        }

        [HttpDelete("{connectionId}")]
        [SwaggerResponse(StatusCodes.Status204NoContent, "No Content")]
        public async Task<ActionResult> DeleteConnection([FromRoute] long connectionId)
        {
            // As in GetConnection, the connection is loaded first to find its partition; an
            // unknown id yields 400 before any authorization.
            var dbConnection = await _directoryConnectionService.GetConnectionAsync(connectionId);
            if (dbConnection == null)
            {
                return BadRequest();
            }

            var result = await AuthorizePartitionAsync(async () =>
            {
                var success = await _directoryConnectionService.DeleteConnectionAsync(dbConnection);
                return NoContentOrNotFound(success);
            }, dbConnection.PartitionId);
            return result;
        }

        [HttpGet("AvailableDirectoryTypes")]
        public IActionResult GetAvailableDirectoryConnectionTypes()
        {
            // No partition check applies here or in the configuration lookup; only the
            // controller-level Bearer authentication guards them.
            return Ok(_directoryConnectionService.GetAvailableDirectoryConnectionTypes());
        }

        [HttpGet("DirectoryConfiguration")]
        public ActionResult<IEnumerable<UiPath.Platform.Configuration.Abstractions.ConfigurationEntry>> GetDirectoryConnectionConfiguration([FromQuery] string identifier)
        {
            // The identifier is decoded once more after model binding, so a query value sent as
            // %252F binds as %2F and reaches the service as /.
            return Ok(_directoryConnectionService.GetDirectoryConnectionConfiguration(WebUtility.UrlDecode(identifier)));
        }
    }
}
