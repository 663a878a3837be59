/*
 * Three flags that turn tenant resolution from HTTP headers, a global-id header and DNS on or off.
 */
namespace UiPath.Orchestrator.Core.Services.MultiTenancy
{
    public class TenantResolverSettings
    {
        public bool HttpHeadersEnabled { get; set; }
        public bool HttpGlobalIdHeaderEnabled { get; set; }
        public bool DnsEnabled { get; set; }
    }
}
