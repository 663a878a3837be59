// Stand-in for the module-zero library of the application framework (not served here): the cached
// form of a tenant, which the host's cache fills (the parts read only their own subclass's members).
namespace Abp.MultiTenancy
{
    public class TenantCacheItem
    {
    }
}
