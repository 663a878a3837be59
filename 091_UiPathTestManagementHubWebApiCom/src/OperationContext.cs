using System;
using System.Collections.Generic;
using System.Security.Claims;
using System.Threading;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Security;

namespace UiPath.TestManagementHub.WebApiCommon
{
    /// <summary>
    /// The ambient context of one operation (request, message or background run): who it runs for
    /// and under which correlation id. The With* methods change this instance and return it.
    /// </summary>
    public class OperationContext
    {
        public Guid CorrelationId { get; set; } = Guid.NewGuid();

        public Guid? AccountKey { get; private set; }

        public string AccountName { get; private set; }

        public Guid? TenantKey { get; private set; }

        public string TenantName { get; private set; }

        public Guid? ProjectId { get; private set; }

        public UserContext UserContext { get; private set; }

        public CancellationToken CancellationToken { get; set; }

        /// <summary>
        /// Turns off the tenant query filter, for lookups that run before the tenant is known.
        /// </summary>
        public bool TenantFilterDisabled { get; private set; }

        /// <summary>
        /// Values that a job hands down to the code it calls within this context, by key.
        /// </summary>
        public Dictionary<string, object> ContextData { get; private set; } = new();

        /// <summary>
        /// Turns off the project query filter, for work that spans every project.
        /// </summary>
        public bool ProjectFilterDisabled { get; private set; }

        /// <summary>
        /// The connector connection that the operation runs for, if any.
        /// </summary>
        public Guid? ConnectionId { get; private set; }

        /// <summary>
        /// Soft-deleted rows are read too while this is set.
        /// </summary>
        public bool SoftDeleteFilterDisabled { get; private set; }

        /// <summary>
        /// The request came with a service-to-service token, not a user's.
        /// </summary>
        public bool IsInvokedFromS2sFlow { get; private set; }

        /// <summary>
        /// The operation is part of a project migration (import of a whole project).
        /// </summary>
        public bool IsProjectMigrationContext { get; private set; }

        /// <summary>
        /// The raw bearer token of the request, for calls made on the caller's behalf.
        /// </summary>
        public string AccessToken { get; private set; }

        public OperationContext WithAccount(Guid? accountKey, string accountName)
        {
            AccountKey = accountKey;
            AccountName = accountName;
            return this;
        }

        public OperationContext WithTenant(Guid? tenantKey, string tenantName = null)
        {
            TenantKey = tenantKey;
            TenantName = tenantName;
            return this;
        }

        public OperationContext WithProject(Guid? projectId)
        {
            ProjectId = projectId;
            return this;
        }

        /// <summary>
        /// Sets the tenant key and keeps the tenant's name.
        /// </summary>
        public OperationContext WithTenantId(Guid? tenantId) => WithTenant(tenantId, TenantName);

        public OperationContext WithConnectionId(Guid? connectionId)
        {
            ConnectionId = connectionId;
            return this;
        }

        public OperationContext WithCorrelationId(Guid correlationId)
        {
            CorrelationId = correlationId;
            return this;
        }

        public OperationContext WithCancellationToken(CancellationToken cancellationToken)
        {
            CancellationToken = cancellationToken;
            return this;
        }

        public OperationContext WithUserContext(UserContext userContext)
        {
            UserContext = userContext;
            return this;
        }

        /// <summary>
        /// The user of the hub's own identity on the principal (tm.uid, tm.sid, session_state, the
        /// admin role, the expiry); a principal without a user id leaves no user.
        /// </summary>
        public OperationContext WithUser(ClaimsPrincipal principal)
        {
            if (!Guid.TryParse(principal?.FindFirstValue(TMHClaims.ClaimTmhNameIdentifier), out var userId))
            {
                UserContext = null;
                return this;
            }

            UserContext = new UserContext
            {
                UserId = userId,
                UserName = principal.FindFirstValue(TMHClaims.ClaimTmhPreferredName) ?? principal.FindFirstValue(TMHClaims.ClaimName),
                UserSessionId = Guid.TryParse(principal.FindFirstValue(TMHClaims.ClaimTmhSessionId), out var sessionId) ? sessionId : Guid.Empty,
                SessionState = principal.FindFirstValue(TMHClaims.ClaimTmhSessionState),
                IsAdmin = principal.IsInRole(TMHRoles.RoleAdmin),
                TokenExpiry = long.TryParse(principal.FindFirstValue(ClaimTypes.Expiration) ?? principal.FindFirstValue(TMHClaims.ClamTmhExp), out var expiry) ? expiry : 0
            };
            return this;
        }

        public OperationContext WithAccessToken(string accessToken)
        {
            AccessToken = accessToken;
            return this;
        }

        public OperationContext WithTenantFilteringDisabled()
        {
            TenantFilterDisabled = true;
            return this;
        }

        public OperationContext WithProjectFilteringDisabled()
        {
            ProjectFilterDisabled = true;
            return this;
        }

        public OperationContext WithSoftDeleteFilteringDisabled()
        {
            SoftDeleteFilterDisabled = true;
            return this;
        }

        public OperationContext WithS2sFlow()
        {
            IsInvokedFromS2sFlow = true;
            return this;
        }

        public OperationContext WithProjectMigrationContext()
        {
            IsProjectMigrationContext = true;
            return this;
        }

        public OperationContext Clone() => new OperationContext
        {
            CorrelationId = CorrelationId,
            AccountKey = AccountKey,
            AccountName = AccountName,
            TenantKey = TenantKey,
            TenantName = TenantName,
            ProjectId = ProjectId,
            UserContext = (UserContext)UserContext?.Clone(),
            CancellationToken = CancellationToken,
            TenantFilterDisabled = TenantFilterDisabled,
            ContextData = new Dictionary<string, object>(ContextData),
            ProjectFilterDisabled = ProjectFilterDisabled,
            ConnectionId = ConnectionId,
            SoftDeleteFilterDisabled = SoftDeleteFilterDisabled,
            IsInvokedFromS2sFlow = IsInvokedFromS2sFlow,
            IsProjectMigrationContext = IsProjectMigrationContext,
            AccessToken = AccessToken,
        };
    }
}
