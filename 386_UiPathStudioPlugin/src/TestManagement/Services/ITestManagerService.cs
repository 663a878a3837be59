/*
 * Contract for the test manager commands: each CanExecute check pairs with a create, link, open or
 * unlink action on a test issue. It also gives access to the settings service and resolves the
 * test manager path. Every asynchronous member takes an optional cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.TMH.Services;

namespace UiPath.Studio.Plugin.TestManagement.Services
{
    public interface ITestManagerService
    {
        ISettingsService SettingsService { get; }
        bool CanExecuteCreateTestIssue();
        bool CanExecuteLinkTestIssue();
        bool CanExecuteOpenTestIssue();
        bool CanExecuteUnlinkTestIssue();
        Task CreateTestIssue(CancellationToken cancellationToken = default);
        Task CreateTestIssueUnattended(CancellationToken cancellationToken = default);
        Task CreateTestIssueUnattended(System.Guid testCaseId, string testCaseName, CancellationToken cancellationToken = default);
        Task LinkTestIssue(CancellationToken cancellationToken = default);
        void OpenTestIssue();
        Task UnlinkTestIssue(CancellationToken cancellationToken = default);
        Task<string> GetTestManagerPath(CancellationToken cancellationToken = default);
    }
}
