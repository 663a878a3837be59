/*
 * Carries a test set execution's long id and Guid id, folder, run number and coverage flag for
 * background processing.
 */
using System;

namespace UiPath.TestManagementHub.Orchestrator.BackgroundServices;

public class FetchTestSetExecutionDetailsArgs
{
    public long TestSetExecutionId { get; set; }
    public Guid TestSetExecutionIdTmDb { get; set; }
    public bool CoverageEnabled { get; set; } = false;
    public Guid FolderId { get; set; }
    public int RunId { get; set; }
}
