// Stand-in for the module-zero library of the application framework (not served here): one
// recorded sign-in attempt of a user.
using System;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace Abp.Authorization.Users
{
    public class UserLoginAttempt : Entity<long>, IHasCreationTime, IMayHaveTenant
    {
        public virtual int? TenantId { get; set; }

        public virtual long? UserId { get; set; }

        public virtual string ClientIpAddress { get; set; }

        public virtual string ClientName { get; set; }

        public virtual string BrowserInfo { get; set; }

        public virtual AbpLoginResultType Result { get; set; }

        public virtual DateTime CreationTime { get; set; }
    }
}
