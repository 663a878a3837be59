/*
 * Contract for starting SAP change impact analysis for one test case execution, keyed by project,
 * test case and test set execution.
 */
using System;
using System.Threading.Tasks;

namespace UiPath.TestManagementHub.Orchestrator.Services
{
    public interface IChangeImpactPayloadFinderService
    {
        Task StartSapChangeImpactAnalysisAsync(Guid projectId, Guid testCaseId, Guid testSetExecutionId, long testCaseExecutionId);
    }
}
