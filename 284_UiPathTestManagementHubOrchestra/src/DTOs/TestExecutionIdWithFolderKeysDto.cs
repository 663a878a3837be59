/*
 * Pairs a test case execution id with the folder keys it belongs to.
 */
using UiPath.TestManagementHub.Orchestrator.Api.DTOs;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class TestExecutionIdWithFolderKeysDto
    {
        public long TestCaseExecutionId { get; set; }
        public FolderKeysDto FolderKeys { get; set; }
    }
}
