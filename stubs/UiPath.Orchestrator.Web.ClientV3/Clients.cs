// Stand-in for the server's generated REST client: the clients that part 277 calls, each method
// one request to the route that its name gives.
using Microsoft.Rest;

namespace UiPath.Orchestrator.Web.ClientV3
{
    internal static class ODataQuery
    {
        public static (string, object)[] Of(string filter = null, string select = null, string expand = null, string orderby = null, int? top = null, int? skip = null)
            => [("$filter", filter), ("$select", select), ("$expand", expand), ("$orderby", orderby), ("$top", top), ("$skip", skip)];
    }

    public interface IFoldersClient
    {
        Task<HttpOperationResponse<ODataValue<FolderDto>>> GetAsync(string filter = null, string select = null, string expand = null, int? top = null, CancellationToken cancellationToken = default);
    }

    public class FoldersClient : ClientBase, IFoldersClient
    {
        public FoldersClient(NSwagClientConfig configuration, HttpClient httpClient) : base(configuration, httpClient) { }

        public Task<HttpOperationResponse<ODataValue<FolderDto>>> GetAsync(string filter = null, string select = null, string expand = null, int? top = null, CancellationToken cancellationToken = default)
            => SendAsync<ODataValue<FolderDto>>(HttpMethod.Get, "odata/Folders", ODataQuery.Of(filter, select, expand, top: top), cancellationToken: cancellationToken);
    }

    public interface ISettingsClient
    {
        Task<HttpOperationResponse<object>> GetAuthenticationSettingsAsync(CancellationToken cancellationToken = default);
    }

    public class SettingsClient : ClientBase, ISettingsClient
    {
        public SettingsClient(NSwagClientConfig configuration, HttpClient httpClient) : base(configuration, httpClient) { }

        public Task<HttpOperationResponse<object>> GetAuthenticationSettingsAsync(CancellationToken cancellationToken = default)
            => SendAsync<object>(HttpMethod.Get, "odata/Settings/GetAuthenticationSettings", cancellationToken: cancellationToken);
    }

    public interface IPackageFeedsClient
    {
        Task<HttpOperationResponse<Guid?>> GetFolderFeedAsync(long? folderId, CancellationToken cancellationToken = default);
        Task<HttpOperationResponse<List<PackageFeedDto>>> GetAccessibleFeedsAsync(CancellationToken cancellationToken = default);
    }

    public class PackageFeedsClient : ClientBase, IPackageFeedsClient
    {
        public PackageFeedsClient(NSwagClientConfig configuration, HttpClient httpClient) : base(configuration, httpClient) { }

        public Task<HttpOperationResponse<Guid?>> GetFolderFeedAsync(long? folderId, CancellationToken cancellationToken = default)
            => SendAsync<Guid?>(HttpMethod.Get, "api/PackageFeeds/GetFolderFeed", [("folderId", folderId)], cancellationToken: cancellationToken);

        public Task<HttpOperationResponse<List<PackageFeedDto>>> GetAccessibleFeedsAsync(CancellationToken cancellationToken = default)
            => SendAsync<List<PackageFeedDto>>(HttpMethod.Get, "api/PackageFeeds/GetAccessibleFeeds", cancellationToken: cancellationToken);
    }

    public interface IAssetsClient
    {
        Task<HttpOperationResponse<ODataValueOfIEnumerableOfAssetDto>> GetAsync(string filter = null, string select = null, string expand = null, int? top = null, CancellationToken cancellationToken = default);
        Task<HttpOperationResponse<ODataValueOfIEnumerableOfAssetDto>> GetFilteredAsync(string filter = null, string select = null, string expand = null, int? top = null, CancellationToken cancellationToken = default);
        Task<HttpOperationResponse<AssetDto>> PostAsync(AssetDto body, CancellationToken cancellationToken = default);
        Task<HttpOperationResponse> PutAsync(long key, AssetDto body, CancellationToken cancellationToken = default);
        Task<HttpOperationResponse> DeleteAsync(long key, CancellationToken cancellationToken = default);
    }

    public class AssetsClient : ClientBase, IAssetsClient
    {
        public AssetsClient(NSwagClientConfig configuration, HttpClient httpClient) : base(configuration, httpClient) { }

        public Task<HttpOperationResponse<ODataValueOfIEnumerableOfAssetDto>> GetAsync(string filter = null, string select = null, string expand = null, int? top = null, CancellationToken cancellationToken = default)
            => SendAsync<ODataValueOfIEnumerableOfAssetDto>(HttpMethod.Get, "odata/Assets", ODataQuery.Of(filter, select, expand, top: top), cancellationToken: cancellationToken);

        public Task<HttpOperationResponse<ODataValueOfIEnumerableOfAssetDto>> GetFilteredAsync(string filter = null, string select = null, string expand = null, int? top = null, CancellationToken cancellationToken = default)
            => SendAsync<ODataValueOfIEnumerableOfAssetDto>(HttpMethod.Get, "odata/Assets/GetFiltered", ODataQuery.Of(filter, select, expand, top: top), cancellationToken: cancellationToken);

        public Task<HttpOperationResponse<AssetDto>> PostAsync(AssetDto body, CancellationToken cancellationToken = default)
            => SendAsync<AssetDto>(HttpMethod.Post, "odata/Assets", content: Json(body), cancellationToken: cancellationToken);

        public Task<HttpOperationResponse> PutAsync(long key, AssetDto body, CancellationToken cancellationToken = default)
            => SendAsync(HttpMethod.Put, $"odata/Assets({key})", content: Json(body), cancellationToken: cancellationToken);

        public Task<HttpOperationResponse> DeleteAsync(long key, CancellationToken cancellationToken = default)
            => SendAsync(HttpMethod.Delete, $"odata/Assets({key})", cancellationToken: cancellationToken);
    }

    public interface IProcessesClient
    {
        Task<HttpOperationResponse<ODataValue<BulkItemDtoOfString>>> UploadPackageAsync(Guid? feedId = null, string apiVersion = null, FileParameter file = null, CancellationToken cancellationToken = default);
        Task<HttpOperationResponse<ODataValue<ProcessDto>>> GetProcessVersionsAsync(string id, Guid? feedId = null, string filter = null, string select = null, CancellationToken cancellationToken = default);
        Task<HttpOperationResponse<ODataValue<EntryPointDto>>> GetPackageEntryPointsAsync(string key, Guid? feedId = null, CancellationToken cancellationToken = default);
    }

    public class ProcessesClient : ClientBase, IProcessesClient
    {
        public ProcessesClient(NSwagClientConfig configuration, HttpClient httpClient) : base(configuration, httpClient) { }

        public Task<HttpOperationResponse<ODataValue<BulkItemDtoOfString>>> UploadPackageAsync(Guid? feedId = null, string apiVersion = null, FileParameter file = null, CancellationToken cancellationToken = default)
            => SendAsync<ODataValue<BulkItemDtoOfString>>(HttpMethod.Post, "odata/Processes/UploadPackage", [("feedId", feedId), ("api-version", apiVersion)], File(file), cancellationToken);

        public Task<HttpOperationResponse<ODataValue<ProcessDto>>> GetProcessVersionsAsync(string id, Guid? feedId = null, string filter = null, string select = null, CancellationToken cancellationToken = default)
            => SendAsync<ODataValue<ProcessDto>>(HttpMethod.Get, $"odata/Processes/GetProcessVersions(processId='{Uri.EscapeDataString(id)}')", [.. ODataQuery.Of(filter, select), ("feedId", feedId)], cancellationToken: cancellationToken);

        public Task<HttpOperationResponse<ODataValue<EntryPointDto>>> GetPackageEntryPointsAsync(string key, Guid? feedId = null, CancellationToken cancellationToken = default)
            => SendAsync<ODataValue<EntryPointDto>>(HttpMethod.Get, $"odata/Processes/GetPackageEntryPoints(key='{Uri.EscapeDataString(key)}')", [("feedId", feedId)], cancellationToken: cancellationToken);
    }

    public interface ILibrariesClient
    {
        Task<HttpOperationResponse<ODataValue<BulkItemDtoOfString>>> UploadPackageAsync(string apiVersion = null, FileParameter file = null, CancellationToken cancellationToken = default);
        Task<HttpOperationResponse<ODataValue<LibraryDto>>> GetVersionsAsync(string id, string filter = null, string select = null, CancellationToken cancellationToken = default);
    }

    public class LibrariesClient : ClientBase, ILibrariesClient
    {
        public LibrariesClient(NSwagClientConfig configuration, HttpClient httpClient) : base(configuration, httpClient) { }

        public Task<HttpOperationResponse<ODataValue<BulkItemDtoOfString>>> UploadPackageAsync(string apiVersion = null, FileParameter file = null, CancellationToken cancellationToken = default)
            => SendAsync<ODataValue<BulkItemDtoOfString>>(HttpMethod.Post, "odata/Libraries/UploadPackage", [("api-version", apiVersion)], File(file), cancellationToken);

        public Task<HttpOperationResponse<ODataValue<LibraryDto>>> GetVersionsAsync(string id, string filter = null, string select = null, CancellationToken cancellationToken = default)
            => SendAsync<ODataValue<LibraryDto>>(HttpMethod.Get, $"odata/Libraries/GetVersions(packageId='{Uri.EscapeDataString(id)}')", ODataQuery.Of(filter, select), cancellationToken: cancellationToken);
    }

    public interface IReleasesClient
    {
        Task<HttpOperationResponse<ODataValue<ReleaseDto>>> GetAsync(int? top = null, int? skip = null, string orderby = null, string select = null, string expand = null, string filter = null, CancellationToken cancellationToken = default);
        Task<HttpOperationResponse<ReleaseDto>> PostAsync(ReleaseDto body, CancellationToken cancellationToken = default);
        Task<HttpOperationResponse> PatchAsync(long key, ReleaseDto body, CancellationToken cancellationToken = default);
    }

    public class ReleasesClient : ClientBase, IReleasesClient
    {
        public ReleasesClient(NSwagClientConfig configuration, HttpClient httpClient) : base(configuration, httpClient) { }

        public Task<HttpOperationResponse<ODataValue<ReleaseDto>>> GetAsync(int? top = null, int? skip = null, string orderby = null, string select = null, string expand = null, string filter = null, CancellationToken cancellationToken = default)
            => SendAsync<ODataValue<ReleaseDto>>(HttpMethod.Get, "odata/Releases", ODataQuery.Of(filter, select, expand, orderby, top, skip), cancellationToken: cancellationToken);

        public Task<HttpOperationResponse<ReleaseDto>> PostAsync(ReleaseDto body, CancellationToken cancellationToken = default)
            => SendAsync<ReleaseDto>(HttpMethod.Post, "odata/Releases", content: Json(body), cancellationToken: cancellationToken);

        public Task<HttpOperationResponse> PatchAsync(long key, ReleaseDto body, CancellationToken cancellationToken = default)
            => SendAsync(HttpMethod.Patch, $"odata/Releases({key})", content: Json(body), cancellationToken: cancellationToken);
    }

    public interface IRobotsClient
    {
        Task<HttpOperationResponse<ODataValue<RobotDto>>> GetAsync(string select = null, string filter = null, int? top = null, CancellationToken cancellationToken = default);
        Task<HttpOperationResponse<ODataValue<RobotDto>>> GetRobotsFromFolderAsync(long folderId, string select = null, string filter = null, int? top = null, CancellationToken cancellationToken = default);
    }

    public class RobotsClient : ClientBase, IRobotsClient
    {
        public RobotsClient(NSwagClientConfig configuration, HttpClient httpClient) : base(configuration, httpClient) { }

        public Task<HttpOperationResponse<ODataValue<RobotDto>>> GetAsync(string select = null, string filter = null, int? top = null, CancellationToken cancellationToken = default)
            => SendAsync<ODataValue<RobotDto>>(HttpMethod.Get, "odata/Robots", ODataQuery.Of(filter, select, top: top), cancellationToken: cancellationToken);

        public Task<HttpOperationResponse<ODataValue<RobotDto>>> GetRobotsFromFolderAsync(long folderId, string select = null, string filter = null, int? top = null, CancellationToken cancellationToken = default)
            => SendAsync<ODataValue<RobotDto>>(HttpMethod.Get, $"odata/Robots/GetRobotsFromFolder(folderId={folderId})", ODataQuery.Of(filter, select, top: top), cancellationToken: cancellationToken);
    }

    public interface ISessionsClient
    {
        Task<HttpOperationResponse<ODataValue<MachineSessionRuntimeDto>>> GetMachineSessionRuntimesByFolderIdAsync(long folderId, string select = null, string filter = null, int? top = null, CancellationToken cancellationToken = default);
    }

    public class SessionsClient : ClientBase, ISessionsClient
    {
        public SessionsClient(NSwagClientConfig configuration, HttpClient httpClient) : base(configuration, httpClient) { }

        public Task<HttpOperationResponse<ODataValue<MachineSessionRuntimeDto>>> GetMachineSessionRuntimesByFolderIdAsync(long folderId, string select = null, string filter = null, int? top = null, CancellationToken cancellationToken = default)
            => SendAsync<ODataValue<MachineSessionRuntimeDto>>(HttpMethod.Get, $"odata/Sessions/GetMachineSessionRuntimesByFolderId(folderId={folderId})", ODataQuery.Of(filter, select, top: top), cancellationToken: cancellationToken);
    }

    public interface IJobsClient
    {
        Task<HttpOperationResponse<ODataValue<JobDto>>> GetAsync(string select = null, string filter = null, string expand = null, int? top = null, CancellationToken cancellationToken = default);
        Task<HttpOperationResponse<JobDto>> GetByIdAsync(long key, string select = null, string expand = null, CancellationToken cancellationToken = default);
        Task<HttpOperationResponse<ODataValue<JobDto>>> StartJobsAsync(StartJobsRequest body, CancellationToken cancellationToken = default);
        Task<HttpOperationResponse> StopJobsAsync(StopJobsRequest body, CancellationToken cancellationToken = default);
    }

    public class JobsClient : ClientBase, IJobsClient
    {
        public JobsClient(NSwagClientConfig configuration, HttpClient httpClient) : base(configuration, httpClient) { }

        public Task<HttpOperationResponse<ODataValue<JobDto>>> GetAsync(string select = null, string filter = null, string expand = null, int? top = null, CancellationToken cancellationToken = default)
            => SendAsync<ODataValue<JobDto>>(HttpMethod.Get, "odata/Jobs", ODataQuery.Of(filter, select, expand, top: top), cancellationToken: cancellationToken);

        public Task<HttpOperationResponse<JobDto>> GetByIdAsync(long key, string select = null, string expand = null, CancellationToken cancellationToken = default)
            => SendAsync<JobDto>(HttpMethod.Get, $"odata/Jobs({key})", ODataQuery.Of(select: select, expand: expand), cancellationToken: cancellationToken);

        public Task<HttpOperationResponse<ODataValue<JobDto>>> StartJobsAsync(StartJobsRequest body, CancellationToken cancellationToken = default)
            => SendAsync<ODataValue<JobDto>>(HttpMethod.Post, "odata/Jobs/StartJobs", content: Json(body), cancellationToken: cancellationToken);

        public Task<HttpOperationResponse> StopJobsAsync(StopJobsRequest body, CancellationToken cancellationToken = default)
            => SendAsync(HttpMethod.Post, "odata/Jobs/StopJobs", content: Json(body), cancellationToken: cancellationToken);
    }

    public interface IEnvironmentsClient
    {
        Task<HttpOperationResponse<ODataValue<EnvironmentDto>>> GetAsync(string filter = null, string select = null, CancellationToken cancellationToken = default);
    }

    public class EnvironmentsClient : ClientBase, IEnvironmentsClient
    {
        public EnvironmentsClient(NSwagClientConfig configuration, HttpClient httpClient) : base(configuration, httpClient) { }

        public Task<HttpOperationResponse<ODataValue<EnvironmentDto>>> GetAsync(string filter = null, string select = null, CancellationToken cancellationToken = default)
            => SendAsync<ODataValue<EnvironmentDto>>(HttpMethod.Get, "odata/Environments", ODataQuery.Of(filter, select), cancellationToken: cancellationToken);
    }

    public interface ITestSetsClient
    {
        Task<HttpOperationResponse<ODataValue<TestSetDto>>> GetAsync(string filter = null, string orderby = null, string expand = null, string select = null, CancellationToken cancellationToken = default);
        Task<HttpOperationResponse<TestSetDto>> GetByIdAsync(long key, string apiVersion = null, string select = null, string expand = null, CancellationToken cancellationToken = default);
        Task<HttpOperationResponse<TestSetDto>> PutAsync(long key, TestSetDto body, string apiVersion = null, CancellationToken cancellationToken = default);
    }

    public class TestSetsClient : ClientBase, ITestSetsClient
    {
        public TestSetsClient(NSwagClientConfig configuration, HttpClient httpClient) : base(configuration, httpClient) { }

        public Task<HttpOperationResponse<ODataValue<TestSetDto>>> GetAsync(string filter = null, string orderby = null, string expand = null, string select = null, CancellationToken cancellationToken = default)
            => SendAsync<ODataValue<TestSetDto>>(HttpMethod.Get, "odata/TestSets", ODataQuery.Of(filter, select, expand, orderby), cancellationToken: cancellationToken);

        public Task<HttpOperationResponse<TestSetDto>> GetByIdAsync(long key, string apiVersion = null, string select = null, string expand = null, CancellationToken cancellationToken = default)
            => SendAsync<TestSetDto>(HttpMethod.Get, $"odata/TestSets({key})", [.. ODataQuery.Of(select: select, expand: expand), ("api-version", apiVersion)], cancellationToken: cancellationToken);

        public Task<HttpOperationResponse<TestSetDto>> PutAsync(long key, TestSetDto body, string apiVersion = null, CancellationToken cancellationToken = default)
            => SendAsync<TestSetDto>(HttpMethod.Put, $"odata/TestSets({key})", [("api-version", apiVersion)], Json(body), cancellationToken);
    }

    public interface ITestSetExecutionsClient
    {
        Task<HttpOperationResponse<TestSetExecutionDto>> GetByIdAsync(long key, string apiVersion = null, string select = null, string expand = null, CancellationToken cancellationToken = default);
    }

    public class TestSetExecutionsClient : ClientBase, ITestSetExecutionsClient
    {
        public TestSetExecutionsClient(NSwagClientConfig configuration, HttpClient httpClient) : base(configuration, httpClient) { }

        public Task<HttpOperationResponse<TestSetExecutionDto>> GetByIdAsync(long key, string apiVersion = null, string select = null, string expand = null, CancellationToken cancellationToken = default)
            => SendAsync<TestSetExecutionDto>(HttpMethod.Get, $"odata/TestSetExecutions({key})", [.. ODataQuery.Of(select: select, expand: expand), ("api-version", apiVersion)], cancellationToken: cancellationToken);
    }

    public interface ITestAutomationClient
    {
        Task<HttpOperationResponse<long>> CreateTestSetForReleaseVersionAsync(BuildTestSetRequestMessage body, CancellationToken cancellationToken = default);
        Task<HttpOperationResponse<long>> StartTestSetExecutionAsync(long testSetId, string apiVersion = null, ExecutionTriggerType? triggerType = null, CancellationToken cancellationToken = default);
        Task<HttpOperationResponse> CancelTestSetExecutionAsync(long testSetExecutionId, CancellationToken cancellationToken = default);
        Task<HttpOperationResponse<IReadOnlyList<TestCaseExecutionDto>>> ReexecuteTestCasesAsync(ReexecuteTestCasesOptionsDto body, CancellationToken cancellationToken = default);
    }

    public class TestAutomationClient : ClientBase, ITestAutomationClient
    {
        public TestAutomationClient(NSwagClientConfig configuration, HttpClient httpClient) : base(configuration, httpClient) { }

        public Task<HttpOperationResponse<long>> CreateTestSetForReleaseVersionAsync(BuildTestSetRequestMessage body, CancellationToken cancellationToken = default)
            => SendAsync<long>(HttpMethod.Post, "api/TestAutomation/CreateTestSetForReleaseVersion", content: Json(body), cancellationToken: cancellationToken);

        public Task<HttpOperationResponse<long>> StartTestSetExecutionAsync(long testSetId, string apiVersion = null, ExecutionTriggerType? triggerType = null, CancellationToken cancellationToken = default)
            => SendAsync<long>(HttpMethod.Post, "api/TestAutomation/StartTestSetExecution", [("testSetId", testSetId), ("triggerType", triggerType), ("api-version", apiVersion)], cancellationToken: cancellationToken);

        public Task<HttpOperationResponse> CancelTestSetExecutionAsync(long testSetExecutionId, CancellationToken cancellationToken = default)
            => SendAsync(HttpMethod.Post, "api/TestAutomation/CancelTestSetExecution", [("testSetExecutionId", testSetExecutionId)], cancellationToken: cancellationToken);

        public Task<HttpOperationResponse<IReadOnlyList<TestCaseExecutionDto>>> ReexecuteTestCasesAsync(ReexecuteTestCasesOptionsDto body, CancellationToken cancellationToken = default)
            => SendAsync<IReadOnlyList<TestCaseExecutionDto>>(HttpMethod.Post, "api/TestAutomation/ReexecuteTestCases", content: Json(body), cancellationToken: cancellationToken);
    }

    public interface IRobotLogsClient
    {
        Task<HttpOperationResponse<ODataValue<LogDto>>> GetAsync(string filter = null, string select = null, int? top = null, CancellationToken cancellationToken = default);
    }

    public class RobotLogsClient : ClientBase, IRobotLogsClient
    {
        public RobotLogsClient(NSwagClientConfig configuration, HttpClient httpClient) : base(configuration, httpClient) { }

        public Task<HttpOperationResponse<ODataValue<LogDto>>> GetAsync(string filter = null, string select = null, int? top = null, CancellationToken cancellationToken = default)
            => SendAsync<ODataValue<LogDto>>(HttpMethod.Get, "odata/RobotLogs", ODataQuery.Of(filter, select, top: top), cancellationToken: cancellationToken);
    }

    public interface IBackgroundTaskClient
    {
        Task<HttpOperationResponse<BackgroundTaskCount>> GetTaskCountByCorrelationIdAsync(BackgroundTaskQueueName queueName, Guid correlationId, CancellationToken cancellationToken = default);
    }

    public class BackgroundTaskClient : ClientBase, IBackgroundTaskClient
    {
        public BackgroundTaskClient(NSwagClientConfig configuration, HttpClient httpClient) : base(configuration, httpClient) { }

        public Task<HttpOperationResponse<BackgroundTaskCount>> GetTaskCountByCorrelationIdAsync(BackgroundTaskQueueName queueName, Guid correlationId, CancellationToken cancellationToken = default)
            => SendAsync<BackgroundTaskCount>(HttpMethod.Get, "api/BackgroundTask/GetTaskCountByCorrelationId", [("queueName", queueName), ("correlationId", correlationId)], cancellationToken: cancellationToken);
    }
}
