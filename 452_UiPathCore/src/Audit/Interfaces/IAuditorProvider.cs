using UiPath.Core.Model.Users;

namespace UiPath.Core.Audit.Interfaces
{
    /// <summary>
    /// Holds the ambient auditor and the user, tenant and entity details for the current change.
    /// </summary>
    public interface IAuditorProvider
    {
        IAuditor Current { get; set; }

        /// <summary>
        /// Sets audit information for the entity.
        /// </summary>
        /// <param name="displayName"> Entity name. </param>
        /// <param name="entityId"> Entity id. </param>
        void SetCurrentAuditInfo(string displayName, long entityId);

        /// <summary>
        /// Sets user for whom the change was performed.
        /// </summary>
        void SetUserAndTenantId(UiUser user);

        /// <summary>
        /// Leaves the userId null, in case of tenant registration.
        /// </summary>
        void SetUserIdToNull();

        /// <summary>
        /// Leaves the tenant id empty.
        /// </summary>
        void SetTenantIdToNull();

        /// <summary>
        /// Sets display name for the current entity.
        /// </summary>
        void SetCurrentDisplayName(string displayName);

        /// <summary>
        /// Sets entity id for the current entity.
        /// </summary>
        void SetCurrentEntityId(long entityId);
    }
}
