/*
 * Holds the property bag and the neutral flag that LogContext keeps in the logical call context.
 * It implements ISerializable by writing IsNeutral first and then one entry per property, and it
 * reads them back in that order.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace UiPath.Core.Logging
{
    [Serializable]
    public class LogContextDataEntity : ISerializable
    {
        public LogContextDataEntity()
        {
            // A fresh entity already has Tenant, Source and Component keys set to null, so a
            // tenant lookup finds the key with a null value.
            Properties = new Dictionary<string, object>
            {
                { LogContext.TenantIdProperty, null },
                { LogContext.SourceIdProperty, null },
                { LogContext.ComponentIdProperty, null },
            };
        }

        protected LogContextDataEntity(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            IsNeutral = info.GetBoolean(nameof(IsNeutral));
            Properties = new Dictionary<string, object>();
            var dictionaryEntries = info.GetEnumerator(); // SerializationInfoEnumerator object encapsulating the contents of the dictionary
            // Skips the first entry, which GetObjectData writes as IsNeutral, so the loop copies
            // only the properties.
            dictionaryEntries.MoveNext();

            while (dictionaryEntries.MoveNext())
            {
                this.Properties.Add(dictionaryEntries.Current.Name, dictionaryEntries.Current.Value);
            }
        }

        public Dictionary<string, object> Properties { get; private set; }

        public bool IsNeutral { get; set; }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(IsNeutral), IsNeutral);

            foreach (KeyValuePair<string, object> kvp in Properties)
            {
                info.AddValue(kvp.Key, kvp.Value);
            }
        }
    }
}
