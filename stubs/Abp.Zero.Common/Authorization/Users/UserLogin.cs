// Stand-in for the module-zero library of the application framework (not served here): an external
// login (provider and key) of a user.
using Abp.Domain.Entities;

namespace Abp.Authorization.Users
{
    public class UserLogin : Entity<long>, IMayHaveTenant
    {
        public virtual int? TenantId { get; set; }

        public virtual long UserId { get; set; }

        public virtual string LoginProvider { get; set; }

        public virtual string ProviderKey { get; set; }
    }
}
