using UiPath.Studio.Governance.Models;
using UiPath.Studio.Orchestrator.RoboticsOps.Model;

namespace UiPath.Studio.Governance.Services.Interfaces
{
    /// <summary>
    /// Loads and saves a signed policy cache.
    /// </summary>
    public interface IRoboticsOpsGovernanceSerializer
    {
        RoboticsOpsResponse PolicyContent { get; }

        ConfigInfo ConfigInfo { get; }

        bool IsCacheValid { get; }

        bool ArePoliciesTheSame(IRoboticsOpsGovernanceSerializer serializer);

        void Load(string json);

        string Save();
    }
}
