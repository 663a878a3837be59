/*
 * Contract for creating a coded test case from a tree node in one of three ways: default
 * generated, comments only, or generative AI. It also carries the generated-test event inherited
 * from its notifier interface.
 */
using System.Threading.Tasks;
using UiPath.Studio.Plugin.TestExplorer.FileTree.Models;
using UiPath.Studio.Plugin.TestExplorer.Shared.Events.Interfaces;

namespace UiPath.Studio.Plugin.TestExplorer.Generation;

public interface ITestCaseGenerationService : ITestExplorerGeneratedTestNotifier
{
    Task CreateGeneratedDefaultCodedTestCase(ITestExplorerNode item);

    Task CreateCodedTestCaseOnlyWithComments(ITestExplorerNode item);
    Task CreateCodedTestCaseWithGenerativeAI(ITestExplorerNode item);
}
