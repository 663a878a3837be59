// Stand-in for the module-zero library of the application framework (not served here): a stored
// setting value of the application (no tenant, no user), a tenant or a user.
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace Abp.Configuration
{
    public class Setting : AuditedEntity<long>, IMayHaveTenant
    {
        public Setting()
        {
        }

        public Setting(int? tenantId, long? userId, string name, string value)
        {
            TenantId = tenantId;
            UserId = userId;
            Name = name;
            Value = value;
        }

        public virtual int? TenantId { get; set; }

        public virtual long? UserId { get; set; }

        public virtual string Name { get; set; }

        public virtual string Value { get; set; }
    }
}
