using System.Collections.Generic;

namespace UiPath.Orchestrator.Core.Interfaces.Model
{
    /// <summary>
    /// How a bulk update writes its rows: the columns it sets, and whether it is audited.
    /// </summary>
    public class BulkUpdateOperationOptions : BulkOperationOptions
    {
        public BulkUpdateOperationOptions(bool nonAuditable = false, bool securityCritical = false)
        {
            IsAudited = !nonAuditable;
            SecurityCritical = securityCritical;
        }

        public bool SecurityCritical { get; set; }

        public List<string> UpdateColumns { get; set; }

        /// <summary>
        /// Extra conditions on the updated table's columns, joined with AND.
        /// </summary>
        public List<string> WhereClauses { get; set; }
    }
}
