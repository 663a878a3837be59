// Stand-in for the module-zero library of the application framework (not served here): an
// organization unit (a folder) of the host or of a tenant, with its place in the tree.
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;

namespace Abp.Organizations
{
    public class OrganizationUnit : FullAuditedEntity<long>, IMayHaveTenant
    {
        public virtual int? TenantId { get; set; }

        public virtual long? ParentId { get; set; }

        /// <summary>
        /// The unit's place in the tree: its parent's code, a dot, then five digits.
        /// </summary>
        public virtual string Code { get; set; }

        public virtual string DisplayName { get; set; }
    }
}
