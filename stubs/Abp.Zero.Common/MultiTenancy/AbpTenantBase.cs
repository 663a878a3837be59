// Stand-in for the module-zero library's tenant base (not served here): the audited tenant entity
// with its tenancy name, display name and active flag.
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace Abp.MultiTenancy
{
    public abstract class AbpTenantBase : FullAuditedEntity<int>, IPassivable
    {
        public virtual string TenancyName { get; set; }

        public virtual string Name { get; set; }

        public virtual bool IsActive { get; set; } = true;
    }
}
