/*
 * Exposes an asynchronous event whose argument is an ITestExplorerNode for a generated test case.
 */
using UiPath.Shared;
using UiPath.Studio.Plugin.TestExplorer.FileTree.Models;

namespace UiPath.Studio.Plugin.TestExplorer.Shared.Events.Interfaces;

public interface ITestExplorerGeneratedTestNotifier
{
    event AsyncEventHandler<ITestExplorerNode> OnTestCaseGenerated;
}
