/*
 * Declares the asynchronous operations a qTest client offers over one configured connection: token
 * retrieval, projects, test cases and their versions, suites, runs, logs, defects, requirements,
 * fields, comments, attachments, webhooks and queries. Most calls take a numeric project id and
 * send or return DTOs from the Payloads namespace. Instances come from
 * IQtestApiClientFactory.CreateClient, which receives the same QtestConfiguration type that
 * Initialize accepts.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;

namespace UiPath.TestManagementHub.Qtest.Api
{
    public interface IQtestApiClient
    {
        /// <summary>
        /// The only synchronous member; its QtestConfiguration is the type the auth handler reads
        /// ServerUrl, Username, the encrypted password and seeded tokens from.
        /// </summary>
        void Initialize(QtestConfiguration configuration);

        /// <summary>
        /// Returns the token as a plain string, whereas IQtestAuthHandler hands tokens out as
        /// SecureString.
        /// </summary>
        Task<string> GetAccessToken();

        Task<string> GetRefreshToken();

        Task<ProjectDto> GetProject(int projectId);

        Task<IEnumerable<TestCaseDto>> GetTestCases(int projectId);

        Task<TestCaseDto> GetTestCase(int projectId, int testCaseId);

        Task<IEnumerable<TestCaseDto>> GetTestCaseVersions(int projectId, int testCaseId);

        Task<TestCaseDto> UpdateTestCase(int projectId, TestCaseDto testCase);

        Task<WebhookDto> RegisterWebhook(WebhookDto webhook);

        Task DeleteWebhook(WebhookDto webhook);

        Task<IEnumerable<WebhookDto>> GetRegisteredWebhooks();

        Task<WebhookDto> UpdateWebhook(WebhookDto webhook);

        Task<IEnumerable<RequirementDto>> GetRequirements(int projectId);

        /// <summary>
        /// Generic search that returns one page of results, with the item type chosen by the caller
        /// through T and the query passed as a QueryDto.
        /// </summary>
        Task<PaginatedResultDto<T>> QuerySearch<T>(int projectId, QueryDto query);
        
        Task<DefectDto> CreateDefect(int projectId, DefectDto defect);

        /// <summary>
        /// parentType names the kind of container the run belongs to, and
        /// QtestApiConstants.ParentTypeTestSuite supplies the string test-suite for it.
        /// </summary>
        Task<TestRunDto> CreateTestRun(int projectId, string parentType, TestRunDto testRun);

        Task<TestRunDto> UpdateTestRun(int projectId, string parentType, TestRunDto testRun);

        Task<TestSuiteDto> UpdateTestSuite(int projectId, TestSuiteDto testSuite);

        Task<TestSuiteDto> CreateTestSuite(int projectId, TestSuiteDto testSuite);

        Task<TestLogDto> CreateTestLog(int projectId, int testRunId, TestLogDto testLog);

        /// <summary>
        /// The FieldObjectType constants in QtestApiConstants supply strings for objectType, such
        /// as test-cases or defects; site-level field calls take no project id, while the
        /// project-level ones below do.
        /// </summary>
        Task<IEnumerable<FieldDto>> GetSiteFields(string objectType);

        Task<IEnumerable<FieldAllowedValueDto>> GetSiteFieldAllowedValues(string objectType, int objectId);

        Task<IEnumerable<FieldDto>> GetProjectFields(int projectId, string objectType);

        Task<IEnumerable<FieldAllowedValueDto>> GetProjectFieldAllowedValues(int projectId, string objectType, int objectId);

        Task<FieldDto> CreateField(int projectId, string objectType, FieldRequestDto fieldRequest);

        Task<RequirementDto> UpdateRequirement(int projectId, RequirementDto requirement);

        Task DeleteField(int projectId, string objectType, int fieldId);

        Task<RequirementDto> GetRequirement(int projectId, int requirementId);

        Task<IEnumerable<TestSuiteDto>> GetTestSuites(int projectId);

        Task<TestCaseDto> ApproveTestCase(int projectId, int testCaseId);

        Task<IEnumerable<TestRunDto>> GetTestRuns(int projectId, int parentId, string parentType);

        Task<TestSuiteDto> GetTestSuite(int projectId, int testSuiteId);

        Task<TestLogDto> GetLastTestLog(int projectId, int testRunId);

        Task<TestLogDto> UpdateTestLog(int projectId, int testRunId, int testLogId, TestLogDto testLog);

        Task<IEnumerable<CommentDto>> GetComments(int projectId, int testRunId);

        Task<CommentDto> UpdateComment(int projectId, int testRunId, int commentId, CommentDto comment);

        Task<CommentDto> AddCommentToDefectAsync(int projectId, int defectId, CommentDto content);

        Task<IEnumerable<FieldAllowedValueDto>> GetTypeAllowedValuesAsync(int projectId, string objectType);

        /// <summary>
        /// The file goes in as raw bytes together with its name and content type, and objectType
        /// with objectId chooses the item it is attached to.
        /// </summary>
        Task<AttachmentDto> AddAttachmentAsync(int projectId, string objectType, int objectId, string fileName, byte[] content, string contentType);

        Task<CommentDto> AddCommentToTestRun(int projectId, int testRunId, CommentDto content);
    }
}
