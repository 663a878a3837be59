using System.Collections.Generic;

namespace UiPath.Orchestrator.Core.Interfaces.Model
{
    /// <summary>
    /// How a bulk update writes its rows: the columns it sets, and whether it is audited.
    /// </summary>
    public class BulkUpdateOperationOptions
    {
        public BulkUpdateOperationOptions(bool nonAuditable = false, bool securityCritical = false)
        {
            IsAudited = !nonAuditable;
            SecurityCritical = securityCritical;
        }

        public bool IsAudited { get; set; }

        public bool SecurityCritical { get; set; }

        public List<string> UpdateColumns { get; set; }
    }
}
