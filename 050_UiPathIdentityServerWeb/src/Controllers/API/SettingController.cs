/*
 * Reads, upserts and deletes settings, each scoped to a partition and optionally to a user. When a
 * request names no partition, the host partition's global id is used. Each operation runs inside
 * AuthorizePartitionAsync as a delegate together with the partition id it needs. For a delete,
 * that id comes from the stored setting rather than from the request.
 */
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.IdentityServer.Application.Services;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Web.Attributes;
using UiPath.IdentityServer.Web.Application.Commands.Setting;
using UiPath.IdentityServer.Web.Application.Dto;
using UiPath.IdentityServer.Web.Application.Errors;
using System;

namespace UiPath.IdentityServer.Web.Controllers.API
{
    [Route("api/[controller]")]
    [ApiController]
    [ValidateModel]
    [Authorize(AuthenticationSchemes = "Bearer")]
    public class SettingController : PartitionAuthorizationBaseApiController
    {
        private readonly ISettingService _settingService;

        public SettingController(
            ISettingService settingService,
            IMapper mapper,
            IAuthorizationService authorizationService,
            IPartitionService partitionService)
            : base(authorizationService, partitionService, mapper)
        {
            this._settingService = settingService;
        }

        /// <summary>
        /// key binds repeated query values; for example, ?key=a&amp;key=b gives the list [a, b]. A
        /// null userId is passed on unchanged.
        /// </summary>
        [HttpGet]
        public async Task<ActionResult> GetSettingsBulk(
            [FromQuery]IEnumerable<string> key,
            [FromQuery]Guid? partitionGlobalId,
            [FromQuery]Guid? userId)
        {
            // The host partition is looked up only when the caller gave no partition, so .Value
            // inside the delegate is set.
            if (!partitionGlobalId.HasValue)
            {
                partitionGlobalId = await GetHostPartitionKeyAsync();
            }

            return await AuthorizePartitionAsync(async () =>
            {
                var settings = await _settingService.GetBulkAsync(key, partitionGlobalId.Value, userId);
                return OkOrNotFound(Mapper.Map<IEnumerable<SettingDto>>(settings));
            }, partitionGlobalId, false);
        }

        /// <summary>
        /// A null command or an empty Settings list returns 400 before any partition lookup.
        /// </summary>
        [HttpPut]
        public async Task<ActionResult> UpdateSettings(
            [FromBody]BulkCreateOrUpdateSettingsCommand bulkCommand)
        {
            if (bulkCommand?.Settings == null || !bulkCommand.Settings.Any())
            {
                return BadRequest();
            }

            if (!bulkCommand.PartitionGlobalId.HasValue)
            {
                // The default partition is written back into the command itself, so the
                // authorization call and the delegate see the same id.
                bulkCommand.PartitionGlobalId = await GetHostPartitionKeyAsync();
            }

            return await AuthorizePartitionAsync(async () =>
            {
                // Select is lazy, so each setting is mapped only when the service enumerates the
                // sequence.
                var settings = bulkCommand.Settings.Select(c => Mapper.Map<Setting>(c));
                var updated = await _settingService.CreateOrUpdateSettingsAsync(settings, bulkCommand.PartitionGlobalId.Value, bulkCommand.UserId);
                return Ok(Mapper.Map<IEnumerable<SettingDto>>(updated));
            }, bulkCommand.PartitionGlobalId, false);
        }

        [HttpDelete("{settingId}")]
        [SwaggerResponse(StatusCodes.Status204NoContent, "No Content")]
        public async Task<ActionResult> Delete(
            [FromRoute]long settingId)
        {
            // The setting is loaded first because its partition decides authorization. An unknown
            // id returns 404 without any authorization call.
            var setting = await _settingService.GetAsync(settingId);
            if (setting != null)
            {
                return await AuthorizePartitionAsync(async () =>
                {
                    var deleted = await _settingService.DeleteAsync(setting);
                    return NoContentOrNotFound(deleted);
                }, setting.Partition?.GlobalId, false);
            }

            return NotFound(ApiError.EntityNotFound());
        }

        /// <summary>
        /// Reads GlobalId straight from the host partition, so a missing host partition is not
        /// handled here.
        /// </summary>
        private async Task<Guid> GetHostPartitionKeyAsync()
        {
            var hostPartition = await PartitionService.GetHostPartitionAsync();

            return hostPartition.GlobalId;
        }

    }
}
