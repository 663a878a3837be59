// Stand-in for the module-zero library of the application framework (not served here): the cached
// form of a tenant, which the host's cache fills.
namespace Abp.MultiTenancy
{
    public class TenantCacheItem
    {
        public int Id { get; set; }

        public string TenancyName { get; set; }

        public bool IsActive { get; set; }
    }
}
