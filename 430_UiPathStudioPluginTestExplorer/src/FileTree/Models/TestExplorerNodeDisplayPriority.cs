/*
 * Ranks the four node kinds from workflow under test (0) to manual test case (3).
 */
namespace UiPath.Studio.Plugin.TestExplorer.FileTree.Models;

public enum TestExplorerNodeDisplayPriority
{
    WorkflowUnderTest = 0,
    UntestedWorkflow = 1,
    TestCase = 2,
    ManualTestCase = 3
}
