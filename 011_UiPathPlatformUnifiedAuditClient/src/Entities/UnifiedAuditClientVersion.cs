/*
 * Entity holding a single integer version; the model builder keys its table on this value and
 * seeds the value 1.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace UiPath.Platform.UnifiedAudit.Client.EntityFrameworkCore.Entities
{
    public class UnifiedAuditClientVersion
    {
        public int Version { get; set; }
    }
}
