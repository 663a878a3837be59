// Stand-in for the module-zero library of the application framework (not served here): resolves
// the connection string of the host's or a tenant's database.
using Abp.Domain.Uow;

namespace Abp.MultiTenancy
{
    public interface IDbPerTenantConnectionStringResolver : IConnectionStringResolver
    {
    }
}
