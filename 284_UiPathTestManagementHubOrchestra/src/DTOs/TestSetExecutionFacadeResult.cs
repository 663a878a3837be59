/*
 * Immutable result holding whether a test set execution was created or updated, plus its new and
 * previous folder-bearing versions.
 */
namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class TestSetExecutionFacadeResult
    {
        public TestSetExecutionFacadeResult(bool createdOrUpdated, TestSetExecutionWithFolderDto testSetExecution, TestSetExecutionWithFolderDto oldTestSetExecution)
        {
            CreatedOrUpdated = createdOrUpdated;
            TestSetExecution = testSetExecution;
            OldTestSetExecution = oldTestSetExecution;
        }

        public bool CreatedOrUpdated { get; }
        public TestSetExecutionWithFolderDto TestSetExecution { get; }
        /// <summary>
        /// Holds whatever the caller passed, possibly null, because the constructor does no checks.
        /// </summary>
        public TestSetExecutionWithFolderDto OldTestSetExecution { get; }
    }
}
