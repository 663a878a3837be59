using Abp.MultiTenancy;

namespace UiPath.Orchestrator.Core.Model.MultiTenancy
{
    /// <summary>
    /// A tenant of the orchestrator; Key is its global id, which the identity service and stores
    /// outside the database know it by.
    /// </summary>
    public class UiTenant : AbpTenantBase
    {
        public string Key { get; set; }
    }
}
