/*
 * Implements ITestManagerApiClient for the V1 Test Manager API. It builds relative paths and query
 * strings from the static path constants, sends them through the injected
 * TestManagerRequestHandler, and converts the typed responses with the Mappings extensions. The
 * read methods return null when the handler yields null, while CreateTestCase maps without that
 * guard. Each write call puts a new GUID correlation id in its request body. EnsureAuthentication
 * builds on GetUserData and treats any returned user as proof of a working session.
 */
namespace UiPath.Studio.TMHApi.V1
{
    using UiPath.Studio.TMHApi.DataContracts;
    using UiPath.Studio.TMHApi.Models;
    using UiPath.Studio.TMHApi.Utils;

    using RestSharp;
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using UiPath.Studio.TMHApi.V1.DataContracts;

    [System.Obsolete("Will be removed in 21.4.")]
    internal class TestManagerApiClient : ITestManagerApiClient
    {
        /// <summary>
        /// All paths below start with this "api" prefix; for example, ApiUserDataPath is
        /// "api/UserManagement/GetUserData".
        /// </summary>
        public static readonly string ApiBasePath = "api";

        public static readonly string ApiProjectPath = $"{ApiBasePath}/Project/search";

        // Test case
        public static readonly string ApiTestcase = $"{ApiBasePath}/TestCase";

        /// <summary>
        /// The doubled braces survive interpolation as a literal {0}, which string.Format later
        /// fills with the project id, giving for example "api/TestCase/project/p1/search".
        /// </summary>
        public static readonly string ApiTestcaseSearchPath = $"{ApiTestcase}/project/{{0}}/search";
        public static readonly string ApiTestcaseAutomationIdPath = $"{ApiTestcase}/setautomationid";

        public static readonly string ApiServerInfoPath = $"{ApiBasePath}/serverinfo";

        public static readonly string ApiUserDataPath = $"{ApiBasePath}/UserManagement/GetUserData";

        public static readonly string SearchParamPage = "Page";

        public static readonly string SearchParamPageSize = "PageSize";

        public static readonly string SearchParamSearchToken = "search_token";

        /// <summary>
        /// Every call goes through this handler; the client holds no other state.
        /// </summary>
        private readonly TestManagerRequestHandler _httpRequestHandler;

        public TestManagerApiClient(TestManagerRequestHandler httpRequestHandler)
        {
            _httpRequestHandler = httpRequestHandler;
        }

        public async Task<ServerInfo> GetServerInfo(CancellationToken cancellationToken = default)
        {
            var response = await _httpRequestHandler.GetResponse<ServerInfoResponse>(ApiServerInfoPath ?? "", Method.GET, cancellationToken);
            return response?.ToServerInfo();
        }

        public async Task<PaginatedProjects> GetProjects(string searchToken, int page, int pageSize, CancellationToken cancellationToken = default)
        {
            // Example: page 2, pageSize 50 and token "abc" give
            // "api/Project/search?Page=2&PageSize=50&search_token=abc".
            var searchParams = $"{SearchParamPage}={page}&{SearchParamPageSize}={pageSize}&{SearchParamSearchToken}={searchToken}";
            var response = await _httpRequestHandler.GetResponse<PaginatedResponse<ProjectResponse>>(ApiProjectPath + "?" + searchParams, Method.GET, cancellationToken);
            return response?.ToPaginatedProjects();
        }

        /// <summary>
        /// Searches for testcases using the specified searchterm.
        /// </summary>
        public async Task<PaginatedTestcases> SearchTestcase(string projectId, string searchTerm, int page, int pageSize, CancellationToken cancellationToken = default)
        {
            // Uses the same Page, PageSize and search_token parameters as GetProjects, but the
            // path is scoped to a single project.
            var searchParams = $"{SearchParamPage}={page}&{SearchParamPageSize}={pageSize}&{SearchParamSearchToken}={searchTerm}";
            var response = await _httpRequestHandler.GetResponse<PaginatedResponse<TestcaseResponse>>(string.Format(ApiTestcaseSearchPath, projectId) + "?" + searchParams, Method.GET, cancellationToken);
            return response?.ToPaginatedTestcases();
        }

        public async Task<Testcase> CreateTestCase(string projectId, string version, string name, string description, string automationId, CancellationToken cancellationToken = default)
        {
            var request = new CreateTestcaseRequest()
            {
                ProjectId = projectId,
                Version = version,
                Name = name,
                Description = description,
                AutomationId = automationId,
                CorrelationId = Guid.NewGuid().ToString(),
            };

            // There is no null-conditional here, so a null response makes ToTestcase throw
            // ArgumentNullException instead of returning null.
            return (await _httpRequestHandler.GetResponse<TestcaseResponse>(ApiTestcase, Method.POST, request, cancellationToken)).ToTestcase();
        }

        public async Task SetAutomationId(string testcaseId, string automationId, string automationTestCaseName, string automationProjectName, CancellationToken cancellationToken = default)
        {
            SetAutomationIdRequest request = new SetAutomationIdRequest()
            {
                TestCaseId = testcaseId,
                AutomationId = automationId,
                AutomationTestCaseName = automationTestCaseName,
                AutomationProjectName = automationProjectName,
                CorrelationId = Guid.NewGuid().ToString()
            };
            // Sends a PUT whose body carries all the data; the call is awaited to completion and
            // its Empty response is discarded.
            await _httpRequestHandler.GetResponse<Empty>(ApiTestcaseAutomationIdPath, Method.PUT, request, cancellationToken);
        }

        public async Task<User> GetUserData(CancellationToken cancellationToken = default)
        {
            var response = await _httpRequestHandler.GetResponse<UserResponse>(ApiUserDataPath, Method.GET, cancellationToken);
            return response?.ToUser();
        }

        public async Task<bool> EnsureAuthentication(CancellationToken cancellationToken = default)
        {
            // Returns true only when the handler produced user data; a null response yields false.
            var userData = await GetUserData(cancellationToken);
            return userData != null;
        }
    }
}
