/*
 * Command base that must expose a nullable tenant id, satisfying IMayBeTenantAware.
 */
using System;
using UiPath.TestManagementHub.Common.Domain;

namespace UiPath.TestManagementHub.Common.Messaging
{
    public abstract class TenantAwareCommandBase : CommandBase, IMayBeTenantAware
    {
        public abstract Guid? TenantId { get; set; }
    }
}
