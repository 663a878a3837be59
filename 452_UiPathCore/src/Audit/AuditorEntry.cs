/*
 * Holds one audited entity's identity, action and changed values, and turns those values into
 * compact JSON. Create starts an entry with an empty Values dictionary. Serialize writes only
 * Values, leaving out the name, id and other fields.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.Core.Enums;

namespace UiPath.Core.Audit
{
    public class AuditorEntry
    {
        public string EntityName { get; set; }
        public string DisplayName { get; set; }
        public long? EntityId { get; set; }
        public AuditAction Action { get; set; }
        public bool IsPrimary { get; set; }
        public Dictionary<string, object> Values { get; set; }

        public static AuditorEntry Create(string entityName, long? entityId)
        {
            return new AuditorEntry
            {
                EntityId = entityId,
                EntityName = entityName,
                Values = new Dictionary<string, object>()
            };
        }

        public string Serialize()
        {
            // Example: Values holding Name "A" serializes as {"Name":"A"}, with no indentation and
            // with nulls set to be ignored.
            return JsonConvert.SerializeObject(Values, Formatting.None, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            });
        }
    }
}
