using System;
using System.Threading;

namespace UiPath.Orchestrator.Core.Web
{
    /// <summary>
    /// The tenant, user and correlation id of the current request (or of the work done on its
    /// behalf), carried along its async flow; null outside a request.
    /// </summary>
    public static class RequestContextProvider
    {
        private static readonly AsyncLocal<RequestContext> _current = new AsyncLocal<RequestContext>();

        public static RequestContext Current => _current.Value;

        /// <summary>
        /// Starts a context for the tenant and user, with a new correlation id.
        /// </summary>
        public static void SetContextData(int? tenantId, long? userId)
        {
            _current.Value = new RequestContext(tenantId, userId, Guid.NewGuid());
        }
    }

    public class RequestContext
    {
        public RequestContext(int? tenantId, long? userId, Guid correlationId)
        {
            TenantId = tenantId;
            UserId = userId;
            CorrelationId = correlationId;
        }

        public int? TenantId { get; }

        public long? UserId { get; }

        public Guid CorrelationId { get; }
    }
}
