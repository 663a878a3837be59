/*
 * Keeps logging properties such as tenant, user, component, source, correlation and any extra keys
 * in a LogContextDataEntity stored in the .NET logical call context under LogContextPropertyKey.
 * Every setter reads the current entity through GetEntityDataFromExecutionContext, creates one if
 * none is stored, returns without change when the entity is neutral, then writes its keys and
 * stores the entity back. SetNeutral installs a neutral entity, and only its first call has any
 * effect; after that, setters in that flow do nothing. FromExecutionContext and GetNeutral hand
 * entities to readers wrapped in LogContextData.
 */
using Abp.Configuration.Startup;
using Abp.Dependency;
using Abp.Runtime.Session;
using Castle.Core.Internal;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;

namespace UiPath.Core.Logging
{
    public class LogContext
    {
        public const string LogContextPropertyKey = "UiPath.LogContext";

        public const string TenantIdProperty = "tenantId";

        public const string ComponentIdProperty = "Component";

        public const string OrganizationUnitIdProperty = "OrganizationUnit";

        public const string SourceIdProperty = "Source";

        public const string CorrelationIdProperty = "Correlation";

        public const string UserIdProperty = "User";

        /// <summary>
        /// Set by the first SetNeutral call and never cleared, so later calls are ignored even when
        /// they pass a different source.
        /// </summary>
        private static bool _initializedNeutral;

        /// <summary>
        /// Null until SetNeutral runs; GetNeutral returns it as it is.
        /// </summary>
        private static ILogContextData _neutralContextData;

        /// <summary>
        /// Both SetContextData overloads copy this into the Source key, so it is null there if
        /// SetNeutral was never called.
        /// </summary>
        public static string NeutralSourceId { get; private set; }

        /// <summary>
        /// While this is null, GetEntityDataFromExecutionContext never consults the ABP session for
        /// tenant and user.
        /// </summary>
        public static IMultiTenancyConfig MultitenancyConfig { get; set; }

        /// <summary>
        /// Wraps the stored entity, or a fresh empty one that is not stored back, so the result is
        /// never null.
        /// </summary>
        public static ILogContextData FromExecutionContext()
        {
            var entity = GetEntityDataFromExecutionContext();

            if (entity == null)
            {
                entity = new LogContextDataEntity();
            }

            return new LogContextData(entity);
        }

        public static ILogContextData GetNeutral()
        {
            return _neutralContextData;
        }

        public static void SetNeutral(string source)
        {
            if (!_initializedNeutral)
            {
                _initializedNeutral = true;

                var entity = new LogContextDataEntity
                {
                    IsNeutral = true
                };

                entity.Properties[SourceIdProperty] = source;

                NeutralSourceId = source;

                // Storing the neutral entity in the calling flow's logical call context makes
                // later setters in that flow hit StopIfNeutral and return.
                CallContext.LogicalSetData(LogContextPropertyKey, entity);

                _neutralContextData = new LogContextData(entity);
            }
        }

        public static void SetTenantId(int? tenantId)
        {
            // SetTenantId(5) stores "5" and SetTenantId(null) stores null; a null tenant lets the
            // next read fill it from the ABP session.
            SetContextProperty(TenantIdProperty, tenantId?.ToString());
        }

        public static void SetComponent(string componentId)
        {
            SetContextProperty(ComponentIdProperty, componentId);
        }

        public static void SetCorrelation(string correlationId)
        {
            SetContextProperty(CorrelationIdProperty, correlationId);
        }

        public static void SetContextProperty(string propertyKey, string value)
        {
            var entity = GetEntityDataFromExecutionContext();

            if (entity == null)
            {
                entity = new LogContextDataEntity();
            }

            // A neutral entity is never modified, and the write is dropped without any error.
            if (StopIfNeutral(entity))
            {
                return;
            }

            entity.Properties[propertyKey] = value;

            // Storing back is needed because a newly created entity is not yet in the call
            // context.
            CallContext.LogicalSetData(LogContextPropertyKey, entity);
        }

        public static void SetContextProperties(IEnumerable<KeyValuePair<string, string>> properties)
        {
            // Null or empty input returns before the call context is touched, so no entity is
            // created.
            if (properties.IsNullOrEmpty())
            {
                return;
            }

            var entity = GetEntityDataFromExecutionContext();

            if (entity == null)
            {
                entity = new LogContextDataEntity();
            }

            if (StopIfNeutral(entity))
            {
                return;
            }

            // If a key repeats, the later value overwrites the earlier one.
            foreach (var kvp in properties)
            {
                entity.Properties[kvp.Key] = kvp.Value;
            }

            CallContext.LogicalSetData(LogContextPropertyKey, entity);
        }

        public static void SetContextData(int? tenantId, string componentId, string correlationId, IEnumerable<KeyValuePair<string, string>> additionalParameters)
        {
            var entity = GetEntityDataFromExecutionContext();

            if (entity == null)
            {
                entity = new LogContextDataEntity();
            }

            if (StopIfNeutral(entity))
            {
                return;
            }

            // The standard keys are overwritten even with null values; Source comes from
            // NeutralSourceId, never from the caller.
            entity.Properties[TenantIdProperty] = tenantId.HasValue ? tenantId.Value.ToString() : null;
            entity.Properties[ComponentIdProperty] = componentId;
            entity.Properties[SourceIdProperty] = NeutralSourceId;
            entity.Properties[CorrelationIdProperty] = correlationId;

            // These entries are applied after the standard keys, so an entry Component=X replaces
            // componentId.
            if (!additionalParameters.IsNullOrEmpty())
            {
                foreach (var kvp in additionalParameters)
                {
                    entity.Properties[kvp.Key] = kvp.Value;
                }
            }

            CallContext.LogicalSetData(LogContextPropertyKey, entity);
        }

        /// <summary>
        /// Works like the overload above but also writes the User key; a null userId stores null.
        /// </summary>
        public static void SetContextData(
            int? tenantId, long? userId, string componentId, string correlationId, IEnumerable<KeyValuePair<string, string>> additionalParameters)
        {
            var entity = GetEntityDataFromExecutionContext();

            if (entity == null)
            {
                entity = new LogContextDataEntity();
            }

            if (StopIfNeutral(entity))
            {
                return;
            }

            entity.Properties[TenantIdProperty] = tenantId.HasValue ? tenantId.Value.ToString() : null;
            entity.Properties[UserIdProperty] = userId.HasValue ? userId.Value.ToString() : null;
            entity.Properties[ComponentIdProperty] = componentId;
            entity.Properties[SourceIdProperty] = NeutralSourceId;
            entity.Properties[CorrelationIdProperty] = correlationId;

            if (!additionalParameters.IsNullOrEmpty())
            {
                foreach (var kvp in additionalParameters)
                {
                    entity.Properties[kvp.Key] = kvp.Value;
                }
            }

            CallContext.LogicalSetData(LogContextPropertyKey, entity);
        }

        private static LogContextDataEntity GetEntityDataFromExecutionContext()
        {
            // Yields null when nothing is stored or the stored object is of another type; callers
            // then create a fresh entity.
            var dataValue = CallContext.LogicalGetData(LogContextPropertyKey) as LogContextDataEntity;

            // try update tenantId from abp session
            if (dataValue != null && !dataValue.IsNeutral && MultitenancyConfig != null)
            {
                // Only a missing or null tenant triggers the lookup, so a tenant that was set
                // explicitly is kept; the User key is overwritten from the same session.
                if (!dataValue.Properties.TryGetValue(TenantIdProperty, out var tid) || tid == null)
                {
                    IAbpSession session = null;

                    try
                    {
                        session = IocManager.Instance.Resolve<IAbpSession>();
                        // Writes into the stored entity itself, so the filled values persist for
                        // later reads in the same flow.
                        dataValue.Properties[TenantIdProperty] = session.TenantId?.ToString();
                        dataValue.Properties[UserIdProperty] = session.UserId?.ToString();
                    }
                    finally
                    {
                        // Returns the resolved session to the IoC container even when reading it
                        // throws.
                        IocManager.Instance.Release(session);
                    }
                }
            }

            return dataValue;
        }

        private static bool StopIfNeutral(LogContextDataEntity entity)
        {
            if (entity.IsNeutral)
            {
                return true;
            }
            return false;
        }
    }
}
