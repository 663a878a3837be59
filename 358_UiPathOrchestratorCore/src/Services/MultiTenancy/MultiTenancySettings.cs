/*
 * Holds the host-access flag and the tenant resolver options that ConfigureMultiTenancySettings
 * fills.
 */
namespace UiPath.Orchestrator.Core.Services.MultiTenancy
{
    public class MultiTenancySettings
    {
        public bool AllowHostToAccessTenantApi { get; set; }
        public TenantResolverSettings TenantResolver { get; set; }
    }
}
