/*
 * Distinguishes the four kinds of Test Explorer node; the values are implicit and start at zero.
 */
namespace UiPath.Studio.Plugin.TestExplorer.FileTree.Models;

public enum TestExplorerNodeType
{
    Workflow,
    TestCase,
    DataVariation,
    ManualTestCase
}
