using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.TestManagement.Contracts;

/// <summary>
/// The test manager's manual test cases, as the test management plug-in hands them to the test
/// explorer.
/// </summary>
public interface ITestManagerService
{
    /// <summary>The steps of the manual test case, in order.</summary>
    Task<IEnumerable<string>> GetManualTestSteps(string projectId, string testCaseId);

    /// <summary>Links the test case file to the manual test case.</summary>
    Task LinkManualTestIssue(string testCasePath, string projectId, string testCaseId);
}
