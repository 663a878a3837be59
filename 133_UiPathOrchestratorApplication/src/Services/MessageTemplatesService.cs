/*
 * Lists, reads and updates message templates, where a tenant can have its own templates alongside
 * system templates that have no tenant. Listing lifts the tenant filter to see both kinds. Reading
 * prefers the tenant's template and falls back to the system one. Updating changes only the
 * current tenant's template, pushing the new value to the identity server before saving it
 * locally.
 */
using Abp.Domain.Uow;
using Abp.UI;
using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.Extensions;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Application.OData;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.IdentityServer;
using UiPath.Orchestrator.Core.Model.Templates;
using UiPath.Orchestrator.Core.Services.Templates;

namespace UiPath.Orchestrator.Application.Services
{
    public class MessageTemplatesService : UiPathAppServiceBase, IMessageTemplatesService
    {
        private readonly MessageTemplatesManager _templatesManager;
        private readonly IIdentityServerClient _identityServerClient;

        public MessageTemplatesService(
            MessageTemplatesManager templatesManager,
            IIdentityServerClient identityServerClient)
        {
            _templatesManager = templatesManager;
            _identityServerClient = identityServerClient;
        }

        public async Task<QueryResult<MessageTemplateDto>> FindAllAsync(IQueryOptions<MessageTemplateDto, string> queryOptions)
        {
            using (this.CurrentUnitOfWork.DisableFilter(AbpDataFilters.MustHaveTenant))
            {
                // Due to shared templates, we are disabling the tenant filter here as we need to show both client and system templates 
                var templates = await _templatesManager.GetAllAsync(AbpSession?.TenantId);
                // Projection to the DTO happens before the query options run, so they apply to DTO
                // properties; the count is taken separately from the list.
                var projectQuery = templates.AsQueryable().ProjectTo<MessageTemplateDto>(Mapper);

                var count = queryOptions.GetCount(projectQuery);
                return new QueryResult<MessageTemplateDto>(queryOptions.GetList(projectQuery), count);
            }
        }

        public async Task<string> GetTemplateValueAsync(string templateName)
        {
            var tenantId = AbpSession?.TenantId;
            // look for tenant template
            var messageTemplateDto = await _templatesManager.GetAsync(templateName, tenantId);
            // A host session has a null tenant id, so its first lookup already targeted system
            // templates and the fallback is skipped. Example: tenant 7 without its own "Welcome"
            // template gets the system "Welcome" value.
            if (messageTemplateDto == null && tenantId != null)
            {
                //look for system template
                using (this.CurrentUnitOfWork.SetTenantId(null))
                {
                    messageTemplateDto = await _templatesManager.GetAsync(templateName, null);
                }
            }

            if (messageTemplateDto is null)
            {
                throw new NotFoundException(Resources.Enums.ErrorCode.EntityDoesNotExist, LocalizableMessage.Create(nameof(Resources.Server.Resource.EntityDoesNotExist), templateName));
            }
            return messageTemplateDto.Value;
        }

        public async Task UpdateAsync(MessageTemplateDto dto, string name)
        {
            // Unlike GetTemplateValueAsync, there is no fallback to system templates here, so a
            // name that exists only at system level yields NotFound.
            UiMessageTemplate entity = await _templatesManager.GetAsync(name, AbpSession?.TenantId);
            if (entity == null)
                throw new NotFoundException(Resources.Enums.ErrorCode.EntityDoesNotExist, LocalizableMessage.Create(nameof(Resources.Server.Resource.EntityDoesNotExist), name));

            // Renaming is rejected; the comparison ignores case, so "welcome" against "Welcome"
            // passes.
            if (!string.Equals(entity.Name, dto.Name, StringComparison.CurrentCultureIgnoreCase))
                throw new BadRequestException(Resources.Enums.ErrorCode.CannotUpdateMessageTemplateName, LocalizableMessage.Create(nameof(Resources.Server.Resource.CannotUpdateMessageTemplateName)));

            entity.Value = dto.Value.Sanitize();

            // The identity server is updated first, so if that call throws, the local entity is
            // not saved.
            await _identityServerClient.UpdateIdentityServerMessageTemplateAsync(name, entity.Value);

            await _templatesManager.UpdateAsync(entity);
        }
    }
}
