/*
 * Pairs a test set execution id with its folder keys; the constructor sets both, and the setters
 * allow later changes.
 */
using UiPath.TestManagementHub.Orchestrator.Api.DTOs;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class TestSetExecutionIdWithFolderKeysDto
    {
        public TestSetExecutionIdWithFolderKeysDto(long testSetExecutionId, FolderKeysDto folder)
        {
            TestSetExecutionId = testSetExecutionId;
            Folder = folder;
        }

        public long TestSetExecutionId { get; set; }
        public FolderKeysDto Folder { get; set; }
    }
}
