/*
 * Creates and deletes a client's robot secret properties over the API, behind bearer
 * authentication and the full-access tenant policy. Creation maps the command to a RobotProperties
 * entity and stores only the SHA-256 hash of the secret. It then checks the target partition
 * before handing the entity to the robot-properties service. Deletion maps the submitted list and
 * passes it to the service with the client id. The configured user-master partition type is read
 * once when the controller is built, and each create request is checked against it.
 */
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Swashbuckle.AspNetCore.Annotations;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Web.Attributes;
using UiPath.IdentityServer.Web.Application.Commands.ClientSecret;
using UiPath.IdentityServer.Web.Application.Dto;
using UiPath.IdentityServer.Web.Application.Errors;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using IdentityServer4.EntityFramework.Entities;
using IdentityServer4.Models;

namespace UiPath.IdentityServer.Web.Controllers.API
{
    [Route("api/[controller]")]
    [ApiController]
    [ValidateModel]
    [Authorize(AuthenticationSchemes = "Bearer")]
    [Authorize(Policy = "TenantAuthorizationFullAccess")]
    public class RobotPropertiesController : PartitionAuthorizationBaseApiController
    {
        /// <summary>
        /// Persists and removes robot properties; every create and delete goes through it.
        /// </summary>
        private readonly IRobotPropertiesService _robotPropertiesService;
        /// <summary>
        /// Settings snapshot taken from the options at construction; only its user-master partition
        /// type is read here.
        /// </summary>
        private readonly AppSettings _appSettings;

        public RobotPropertiesController(
            IRobotPropertiesService robotPropertiesService,
            IMapper mapper,
            IAuthorizationService authorizationService,
            IPartitionService partitionService,
            IOptions<AppSettings> appSettings) : base(authorizationService, partitionService, mapper)
        {
            this._robotPropertiesService = robotPropertiesService;
            this._appSettings = appSettings.Value;
        }

        /// <summary>
        /// Returns 404 either when the partition is unusable or when the service returns null for
        /// the client id. Success returns the created properties with the request's client id and
        /// partition id copied back in.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult<RobotClientSecretDto>> CreateRobotProperties(
            [FromBody] RobotClientSecretCommand robotClientSecretCommand)
        {
            var robotProperties = Mapper.Map<RobotProperties>(robotClientSecretCommand);
            // Whatever secret the mapping produced is replaced, so only the hash is kept, never
            // the plain text.
            robotProperties.ClientSecret = new ClientSecret
            {
                Value = robotClientSecretCommand.Secret.Sha256()
            };

            var partition = await PartitionService.GetAsync(robotClientSecretCommand.PartitionGlobalId);
            // The partition must pass before PartitionId is read from it, because the check
            // rejects a null partition.
            if (!ValidatePartition(partition))
            {
                return NotFound(new ApiError(
                    HttpStatusCode.NotFound,
                    $"The global partition id: {robotClientSecretCommand.PartitionGlobalId} is invalid."));
            }

            robotProperties.PartitionId = partition.Id;
            var createdRobotProperty = await _robotPropertiesService
                .CreateAsync(robotClientSecretCommand.ClientId, robotProperties);

            // The service signals an unknown client id by returning null.
            if (createdRobotProperty == null)
            {
                return NotFound(new ApiError(
                    HttpStatusCode.NotFound,
                    $"The clientId: {robotClientSecretCommand.ClientId} was not found."));
            }

            // The response takes ClientId and PartitionGlobalId from the request rather than from
            // the stored entity.
            var robotClientSecretDto = Mapper.Map<RobotClientSecretDto>(createdRobotProperty);
                robotClientSecretDto.ClientId = robotClientSecretCommand.ClientId;
                robotClientSecretDto.PartitionGlobalId = robotClientSecretCommand.PartitionGlobalId;

            return Ok(robotClientSecretDto);
        }

        /// <summary>
        /// The whole batch goes to the service in one call, and its result picks the response.
        /// </summary>
        [HttpDelete]
        [SwaggerResponse(StatusCodes.Status204NoContent, "No Content")]
        public async Task<ActionResult> DeleteRobotProperties(
            [FromBody] RobotPropertiesBulkDeleteCommand robotPropertiesBulkDeleteCommand)
        {
            var robotProperties = Mapper.Map<IEnumerable<RobotProperties>>(robotPropertiesBulkDeleteCommand.RobotUserProperties);
            var deleted = await _robotPropertiesService.DeleteAsync(robotPropertiesBulkDeleteCommand.ClientId, robotProperties);

            return NoContentOrNotFound(deleted);
        }

        /// <summary>
        /// True only for an existing, Active partition whose Type equals the configured user-master
        /// type. For example, an Active partition of any other type is rejected.
        /// </summary>
        private bool ValidatePartition(Partition partition)
        {
            if (partition != null &&
                partition.Status == PartitionStatus.Active &&
                partition.Type == _appSettings.UserMasterPartitionType)
            {
                return true;
            }

            return false;
        }

    }
}
