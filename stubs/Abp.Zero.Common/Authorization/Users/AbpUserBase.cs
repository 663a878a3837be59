// Stand-in for the module-zero library of the application framework (not served here): the base of
// a user entity, with its logins and roles.
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace Abp.Authorization.Users
{
    public abstract class AbpUserBase : FullAuditedEntity<long>, IMayHaveTenant, IPassivable
    {
        public virtual int? TenantId { get; set; }

        public virtual string UserName { get; set; }

        public virtual string Name { get; set; }

        public virtual string Surname { get; set; }

        public virtual string EmailAddress { get; set; }

        public virtual string FullName => Name + " " + Surname;

        public virtual string Password { get; set; }

        public virtual bool IsActive { get; set; } = true;

        [ForeignKey("UserId")]
        public virtual ICollection<UserLogin> Logins { get; set; }

        [ForeignKey("UserId")]
        public virtual ICollection<UserRole> Roles { get; set; }
    }
}
