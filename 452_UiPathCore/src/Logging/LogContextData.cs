/*
 * Wraps a string-keyed property bag held by a LogContextDataEntity and exposes well-known log
 * context values as typed properties. Each named property reads and writes a fixed key through the
 * indexer or the dictionary directly. The constructors chain so that the source, component and
 * tenant are filled in that order.
 */
using System.Collections.ObjectModel;
using Abp.Logging;
using Castle.Core.Logging;

namespace UiPath.Core.Logging
{
    public class LogContextData : ILogContextData
    {
        private LogContextDataEntity _entity;

        internal LogContextData(LogContextDataEntity entity)
        {
            _entity = entity;
        }

        public LogContextData()
        {
            // Every public constructor passes through here, so a new context always starts with
            // the neutral source id under "Source".
            _entity = new LogContextDataEntity() { Properties = { ["Source"] = LogContext.NeutralSourceId } };
        }
        
        public LogContextData(string componentId)
            : this()
        {
            _entity.Properties["Component"] = componentId;
        }

        public LogContextData(string componentId, int? tenantId)
            : this(componentId)
        {
            TenantId = tenantId;
        }

        public object CorrelationId
        {
            get => this["Correlation"];
            set => this["Correlation"] = value;
        }

        public object SourceId
        {
            get => this["Source"];
            set => this["Source"] = value;
        }

        public int? TenantId
        {
            get
            {
                // A missing key leaves val null, which makes the getter return null.
                _entity.Properties.TryGetValue("tenantId", out var val);
                
                if (val != null)
                {
                    if (val is int storedId)
                    {
                        return storedId;
                    }

                    // Non-int values are treated as strings, so a stored "42" comes back as 42.
                    return int.Parse(val as string);
                }

                return null;
            }
            set => _entity.Properties["tenantId"] = value;
        }

        public object ComponentId => this["Component"];

        public object this[string property]
        {
            get
            {
                object val = null;
                // An absent key yields null rather than throwing.
                _entity.Properties.TryGetValue(property, out val);
                return val;
            }
            set
            {
                if (property == "tenantId" && value != null && int.TryParse(value as string, out var val))
                {
                    _entity.Properties[property] = value;
                }
                
                _entity.Properties[property] = value;
            }
        }

        /// <summary>
        /// This wraps the live dictionary, so callers see later changes but cannot modify it.
        /// </summary>
        ReadOnlyDictionary<string, object> ILogContextData.Properties => new ReadOnlyDictionary<string, object>(_entity.Properties);
    }
}
