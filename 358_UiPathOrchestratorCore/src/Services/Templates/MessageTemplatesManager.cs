/*
 * Resolves message templates. Rows without a tenant id are application defaults, and a tenant row
 * with the same name overrides the default for that tenant. Every lookup bypasses the global
 * filter so rows of both kinds can be read.
 */
using Abp.Domain.Uow;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Extensions.Queryable;
using UiPath.Orchestrator.Core.Interfaces.Repositories;
using UiPath.Orchestrator.Core.Model.Templates;

namespace UiPath.Orchestrator.Core.Services.Templates;

public class MessageTemplatesManager : EntityManager<UiMessageTemplate>
{
    public MessageTemplatesManager(IUiPathRepository<UiMessageTemplate> repository) : base(repository)
    {
    }

    public async Task<UiMessageTemplate> GetAsync(string name, int? tenantId)
    {
        // The MustHaveTenant filter is off for the whole lookup, and disposing the using scope
        // restores it after the result is produced.
        using (CurrentUnitOfWork.DisableFilter(AbpDataFilters.MustHaveTenant))
        {
            // With a tenant, the tenant template is tried first and the application template is
            // used only if it returns null. Without a tenant, only the application template is
            // searched.
            return tenantId.HasValue
                ? await GetForTenantAsync(name, tenantId.Value) ?? await GetForApplicationAsync(name)
                : await GetForApplicationAsync(name);
        }
    }

    public async Task<IEnumerable<UiMessageTemplate>> GetAllAsync(int? tenantId)
    {
        IEnumerable<UiMessageTemplate> templates = await GetAllForApplicationAsync();
        if (tenantId.HasValue)
        {
            var tenantTemplates = await GetAllForTenantAsync(tenantId.Value);
            // Keeps the application list's names and order, swapping in the tenant version where a
            // name matches. For example, defaults A and B with tenant templates B' and C give A
            // and B'; C is dropped. The Select is deferred and reruns on each enumeration.
            templates = templates.Select(template => tenantTemplates.FirstOrDefault(t => t.Name == template.Name) ?? template);
        }

        return templates;
    }

    private Task<UiMessageTemplate> GetForApplicationAsync(string name)
    {
        return FindAll(disableGlobalFilter: true).FirstOrDefaultAsync(t => !t.TenantId.HasValue && t.Name == name);
    }

    private Task<UiMessageTemplate> GetForTenantAsync(string name, int tenantId)
    {
        return FindAll(disableGlobalFilter: true).FirstOrDefaultAsync(t => t.TenantId == tenantId && t.Name == name);
    }

    private async Task<IEnumerable<UiMessageTemplate>> GetAllForApplicationAsync()
    {
        return await FindAll(disableGlobalFilter: true).Where(t => !t.TenantId.HasValue).ToListAsync();
    }

    private async Task<IEnumerable<UiMessageTemplate>> GetAllForTenantAsync(int tenantId)
    {
        return await FindAll(disableGlobalFilter: true).Where(t => t.TenantId == tenantId).ToListAsync();
    }
}
