/*
 * Tenant-aware command base that also requires an optional user id.
 */
using System;

namespace UiPath.TestManagementHub.Common.Messaging
{
    public abstract class MayBeUserAwareCommandBase : TenantAwareCommandBase
    {
        public abstract Guid? UserId { get; set; }
    }
}
