/*
 * Manages message templates, stored by numeric id and also retrievable by name. Create, update and
 * delete need a Bearer-authenticated caller; the two read actions carry no Authorize attribute.
 * New templates are always attached to the host partition, which is looked up from the partition
 * service at creation time. Every response body is a DTO that AutoMapper builds from the entity
 * the service returns.
 */
using System;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Web.Application.Commands.MessageTemplate;
using UiPath.IdentityServer.Web.Application.Dto;
using UiPath.IdentityServer.Web.Attributes;
using Swashbuckle.AspNetCore.Annotations;

namespace UiPath.IdentityServer.Web.Controllers.API
{
    [Route("api/[controller]")]
    [ApiController]
    [ValidateModel]
    public class MessageTemplateController : BaseApiController
    {
        private readonly IMessageTemplateService _messageTemplateService;
        private readonly IPartitionService _partitionService;

        public MessageTemplateController(
            IMessageTemplateService messageTemplateService,
            IPartitionService partitionService,
            IMapper mapper) : base(mapper)
        {
            _messageTemplateService = messageTemplateService;
            _partitionService = partitionService;
        }

        [HttpPost]
        [Authorize(AuthenticationSchemes = "Bearer")]
        public async Task<ActionResult<long>> CreateTemplate([FromBody] CreateMessageTemplateCommand command)
        {
            var template = Mapper.Map<MessageTemplate>(command);

            // Whatever the command maps to, PartitionId is overwritten with the host partition's
            // id, so every created template belongs to the host partition.
            var partition = await _partitionService.GetHostPartitionAsync();
            template.PartitionId = partition.Id;

            var entity = await _messageTemplateService.CreateAsync(template);
            var newTemplateDto = Mapper.Map<MessageTemplateDto>(entity);

            // The Location header is built from the GetTemplate action and the new entity's id,
            // matching the route value templateId.
            return CreatedAtAction(nameof(GetTemplate), new { templateId = entity.Id}, newTemplateDto);
        }

        [HttpGet("{templateId}")]
        public async Task<ActionResult<MessageTemplateDto>> GetTemplate([FromRoute] long templateId)
        {
            var template = await _messageTemplateService.GetAsync(templateId);

            // The mapped DTO is handed to OkOrNotFound as it is, with no separate null check here.
            return OkOrNotFound(Mapper.Map<MessageTemplateDto>(template));
        }

        [HttpGet]
        public async Task<ActionResult<MessageTemplateDto>> GetTemplate([FromQuery] string name)
        {
            var template = await _messageTemplateService.GetAsync(name);

            return OkOrNotFound(Mapper.Map<MessageTemplateDto>(template));
        }

        [HttpPut("{templateId}")]
        [Authorize(AuthenticationSchemes = "Bearer")]
        public async Task<ActionResult<MessageTemplateDto>> UpdateTemplate([FromRoute] long templateId,
            [FromBody] UpdateMessageTemplateCommand updateCommand)
        {
            // The route id is written into the command before mapping, so the id in the URL
            // decides which template is updated, whatever the body says.
            updateCommand.Id = templateId;

            var template = Mapper.Map<MessageTemplate>(updateCommand);

            var entity = await _messageTemplateService.UpdateAsync(template);
            var updateDto = Mapper.Map<MessageTemplateDto>(entity);

            return OkOrNotFound(updateDto);
        }

        [HttpDelete("{templateId}")]
        [Authorize(AuthenticationSchemes = "Bearer")]
        [SwaggerResponse(StatusCodes.Status204NoContent, "No Content")]
        public async Task<ActionResult> DeleteTemplate([FromRoute] long templateId)
        {
            // The service's delete result is passed to NoContentOrNotFound to pick the response.
            var result = await _messageTemplateService.DeleteAsync(templateId);

            return NoContentOrNotFound(result);
        }
    }
}
