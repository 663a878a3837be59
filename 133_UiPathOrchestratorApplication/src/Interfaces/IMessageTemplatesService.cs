/*
 * Transient application service contract for message templates: a paged OData query over all
 * templates, fetching one template's value by name, and updating a template identified by name
 * from a DTO.
 */
using System.Threading.Tasks;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.OData;
using Abp.Application.Services;
using Abp.Dependency;

namespace UiPath.Orchestrator.Application.Interfaces
{
    public interface IMessageTemplatesService : IApplicationService, ITransientDependency
    {
        Task<QueryResult<MessageTemplateDto>> FindAllAsync(IQueryOptions<MessageTemplateDto, string> queryOptions);

        Task<string> GetTemplateValueAsync(string templateName);

        Task UpdateAsync(MessageTemplateDto dto, string name);
    }
}
