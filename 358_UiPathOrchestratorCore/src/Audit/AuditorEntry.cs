/*
 * Holds one audited entity's name, id, action and tenant, plus a name-to-value map of its audited
 * data, and turns that map into compact JSON. Create returns an entry whose map is already empty
 * rather than null, so callers can add values straight away.
 */
using System.Collections.Generic; 
using Newtonsoft.Json; 
using UiPath.Orchestrator.DataContracts; 

namespace UiPath.Orchestrator.Core.Audit
{
    public class AuditorEntry
    {
        public string EntityName { get; set; }
        public string DisplayName { get; set; }
        public long? EntityId { get; set; }
        public AuditAction Action { get; set; }
        public int? TenantId { get; set; }
        public bool IsPrimary { get; set; }
        public Dictionary<string, dynamic> Values { get; set; }

        public static AuditorEntry Create(
            string entityName,
            long? entityId,
            int? tenantId)
        {
            return new AuditorEntry
            {
                TenantId = tenantId,
                EntityId = entityId,
                EntityName = entityName,
                Values = new Dictionary<string, dynamic>()
            };
        }

        public string Serialize()
        {
            // Only Values is written, not the identity properties; entries whose value is null are
            // dropped, and no indentation is added.
            return JsonConvert.SerializeObject(Values, Formatting.None, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore });
        }
    }
}
