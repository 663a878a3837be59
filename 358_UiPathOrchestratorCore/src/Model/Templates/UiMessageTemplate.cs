using Abp.Domain.Entities;

namespace UiPath.Orchestrator.Core.Model.Templates;

/// <summary>
/// A named message template (such as an e-mail text); an application-wide one has no tenant, and
/// a tenant's own one with the same name overrides it.
/// </summary>
public class UiMessageTemplate : Entity<long>, IMayHaveTenant
{
    public int? TenantId { get; set; }

    public string Name { get; set; }

    public string Value { get; set; }
}
