namespace UiPath.Studio.TMHApi
{
    using System.Threading;
    using System.Threading.Tasks;
    using UiPath.Studio.TMHApi.Models;

    /// <summary>
    /// The test manager operations that the designer calls.
    /// </summary>
    public interface ITestManagerApiClient
    {
        Task<ServerInfo> GetServerInfo(CancellationToken cancellationToken = default);

        Task<PaginatedProjects> GetProjects(string searchToken, int page, int pageSize, CancellationToken cancellationToken = default);

        Task<PaginatedTestcases> SearchTestcase(string projectId, string searchTerm, int page, int pageSize, CancellationToken cancellationToken = default);

        Task<Testcase> CreateTestCase(string projectId, string version, string name, string description, string automationId, CancellationToken cancellationToken = default);

        Task SetAutomationId(string testcaseId, string automationId, string automationTestCaseName, string automationProjectName, CancellationToken cancellationToken = default);

        Task<User> GetUserData(CancellationToken cancellationToken = default);

        Task<bool> EnsureAuthentication(CancellationToken cancellationToken = default);
    }
}
