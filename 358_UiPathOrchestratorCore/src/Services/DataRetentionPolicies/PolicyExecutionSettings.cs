using System.Collections.Generic;

namespace UiPath.Orchestrator.Core.Services.DataRetentionPolicies
{
    /// <summary>
    /// One run of a data retention policy: rows older than AgeHours are removed for the tenants
    /// listed, or, for the host's policy, for every tenant except those listed (they have policies
    /// of their own).
    /// </summary>
    public class PolicyExecutionSettings
    {
        public int AgeHours { get; set; }

        public IEnumerable<int> TenantIds { get; set; } = new List<int>();

        public bool IsHostPolicy { get; set; }
    }
}
