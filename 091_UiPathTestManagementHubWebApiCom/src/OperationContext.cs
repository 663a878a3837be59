using System;
using System.Threading;
using UiPath.TestManagementHub.Common.Messaging;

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
        /// Turns off the project query filter, for work that spans every project.
        /// </summary>
        public bool ProjectFilterDisabled { get; private set; }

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
            ProjectFilterDisabled = ProjectFilterDisabled,
        };
    }
}
