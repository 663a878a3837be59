using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Api.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Orchestrator.Services.Impl;

/// <summary>
/// Keeps track of various entities in the loop <seealso cref="IOrchestratorSynchronizationService.FetchDetailsOfExecutedTestsFromOrchestrator"/>.
/// This acts as a local cache.
/// </summary>
public class OrchestratorExecutionSyncContext
{
    /// <summary>
    /// Folder Cache
    /// </summary>
    public Dictionary<FolderKeysDto, FolderDto> SynchronizedFolders { get; } = new();

    /// <summary>
    /// TestCase Cache
    /// </summary>
    public Dictionary<Guid, TestCaseDto> TestCaseCache { get; } = new();

    /// <summary>
    /// TestExecution Cache
    /// </summary>
    public List<TestExecutionTuple> TestExecutionCache { get; } = new();

    /// <summary>
    /// Linked TestSet Cache
    /// </summary>
    public List<LinkedTestSetTuple> LinkedTestSetCache { get; } = new();

    /// <summary>
    /// List of test executions which are effectively synchronized
    /// </summary>
    public HashSet<Guid> SynchronizedTestExecutions { get; } = new();

    /// <summary>
    /// Keeps track of if a TestCase is manual or in-orchestrator
    /// </summary>
    public Dictionary<Guid, bool> ProjectStatusCache { get; } = new ();

    /// <summary>
    /// Keeps track of test set execution
    /// </summary>
    public Dictionary<Guid, TestSetExecutionDto> TestSetExecutionCache { get; set; } = new();

    /// <summary>
    /// Leaves Tenant null; only the other constructor sets it.
    /// </summary>
    public OrchestratorExecutionSyncContext()
    {
    }

    /// <summary>
    /// Tenant is read-only after construction, so each context belongs to one tenant for its whole
    /// life.
    /// </summary>
    public OrchestratorExecutionSyncContext(TenantDto tenant)
    {
        Tenant = tenant;
    }

    public TenantDto Tenant { get; }
}
