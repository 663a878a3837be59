/*
 * Read-only view of governance policy data: source, policy content, applicability and validity
 * flags, and cleanup marking, plus a way to clear the content.
 */
namespace UiPath.Studio.Orchestrator.RoboticsOps.Services
{
    public interface IRoboticsOpsService
    {
        string Source { get; }
        string PolicyContent { get; }

        void ClearPolicyContent();

        bool CanApplyRoboticsOpsGovernance { get; }

        bool IsMarkedForCleanup { get; }

        bool ValidResponse { get; }
    }
}
