/*
 * Talks to a Redmine server over HTTP with JSON bodies: it reads projects and trackers, pages
 * through issues filtered by creation or update time, creates and updates issues, uploads
 * attachments and adds relations. Initialize must run first, because it stores the configuration
 * (server URL and password task) that CreateHttpClient reads to set the base address and Basic
 * auth header for every request. Most requests pass through ExecuteWithErrorHandling, which
 * validates the response and turns cancellation, 401 and transport failures into
 * HttpClientApiException with error codes. Response bodies are deserialized with
 * ConnectorHttpClient.FromJsonString into wrapper types, and the inner object is returned.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Security.DataProtection;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Connectors.Api.Client;
using UiPath.TestManagementHub.RedmineApi.Payloads.DTOs;
using UiPath.TestManagementHub.RedmineApi.Serialization.Exceptions;
using UiPath.TestManagementHub.RedmineApi.Serialization.Get;
using UiPath.TestManagementHub.RedmineApi.Serialization.Post;

namespace UiPath.TestManagementHub.RedmineApi.Impl
{
    public class RedmineApiClient : RedmineHttpClient, IRedmineApiClient
    {
        protected readonly ILogger<RedmineApiClient> _logger;
        protected readonly IHttpClientFactory _httpClientFactory;
        private readonly IDataProtectionService _dataProtectionService;
        /// <summary>
        /// Passed to the base class; CreateHttpClient below asks the factory for a client named
        /// after the runtime type instead.
        /// </summary>
        private const string HttpClientName = "RedmineClient";
        /// <summary>
        /// Issue pages are requested with limit=10 and offset=10*i, so page 0 starts at offset 0
        /// and page 2 at offset 20.
        /// </summary>
        private const int PageSize = 10;

        /// <summary>
        /// Null until Initialize runs; CreateHttpClient and GetAuthHeader dereference it, so a
        /// request made before Initialize fails.
        /// </summary>
        protected RedmineConfiguration _configuration { get; private set; }

        public RedmineApiClient(ILogger<RedmineApiClient> logger, IHttpClientFactory httpClientFactory, IDataProtectionService dataProtectionService)
            : base(httpClientFactory, HttpClientName)
        {
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
            _dataProtectionService = dataProtectionService ?? throw new ArgumentNullException(nameof(dataProtectionService));
        }

        public async Task<IEnumerable<RedmineTracker>> GetRedmineTrackersByProjectIdentifierAsync(string projectIdentifier)
        {
            // Reuses the project lookup with include=trackers, so a 404 gets the project-not-found
            // code; returns null when the response holds no project.
            var redmineProject = await GetRedmineProjectByProjectIdentifierAsync(projectIdentifier, true);
            return redmineProject?.Trackers;
        }

        public async Task<RedmineProject> GetRedmineProjectByProjectIdentifierAsync(string projectIdentifier, bool includeTracker = false)
        {
            var client = await CreateHttpClient();
            var projectUrl = GetRedmineProjectUrl(projectIdentifier, includeTracker);

            try
            {
                var response = await ExecuteWithErrorHandling(() =>
                {
                    return client.GetAsync(projectUrl);
                });

                var responseContent = await response.Content.ReadAsStringAsync();
                var redmineProject = ConnectorHttpClient.FromJsonString<RedmineProjectParent>(responseContent)?.Project;
                return redmineProject;
            }
            catch (HttpClientApiException hex) when (hex.StatusCode == HttpStatusCode.NotFound)
            {
                  // A 404 here means the identifier matched no project, so the generic error
                  // becomes a project-specific code, with the original kept as the inner
                  // exception.
                  throw new HttpClientApiException(ErrorCodes.ResponseError_RedmineApi_Project_Not_Found, hex.StatusCode, hex);
            }
        }

        /// <summary>
        /// Async with no awaits: an ArgumentException from the URL builder surfaces when the
        /// returned task is awaited, and requests start only when the sequence is enumerated.
        /// </summary>
        public async Task<IAsyncEnumerable<RedmineIssue>> GetRedmineIssuesByProjectIdAndTrackerIdsAndCreatedAfterAsync(int projectId, int[] trackerIds, DateTime dateTime)
        {
            var url = GetRedmineUrlForIssuesByProjectIdAndTrackerIds(projectId, trackerIds, "created_on", dateTime);
            // Keeps only issues whose CreatedOn equals UpdatedOn, meaning never modified after
            // creation; the updated-after query keeps the opposite case, so an issue lands in at
            // most one of the two results.
            return GetPagedAllRedmineIssuesByUrl(url, x => x.CreatedOn == x.UpdatedOn);
        }

        public async Task<IAsyncEnumerable<RedmineIssue>> GetRedmineIssuesByProjectIdAndTrackerIdsAndUpdatedAfterAsync(int projectId, int[] trackerIds, DateTime dateTime)
        {
            var url = GetRedmineUrlForIssuesByProjectIdAndTrackerIds(projectId, trackerIds, "updated_on", dateTime);
            // Keeps only issues modified after creation, the complement of the created-after
            // filter.
            return GetPagedAllRedmineIssuesByUrl(url, x => x.CreatedOn < x.UpdatedOn);
        }

        public async Task<RedmineIssue> CreateRedmineIssueAsync(int redmineProjectId, int redmineTrackerId, string subject, string description)
        {
            // New issues always start with status id 1, RedmineIssueStatus.Open.
            var createRedmineIssue = new CreateRedmineIssue
            {
                Issue = new Issue
                {
                    ProjectId = redmineProjectId,
                    TrackerId = redmineTrackerId,
                    Subject = subject,
                    Description = description,
                    StatusId = RedmineIssueStatus.Open
                }
            };

            var client = await CreateHttpClient();
            using var httpContent = CreateHttpContent(createRedmineIssue, "application/json");
            var response = await ExecuteWithErrorHandling(() =>
            {
                return client.PostAsync("issues.json", httpContent);
            });

            var responseContent = await response.Content.ReadAsStringAsync();
            // The response returns the created issue inside a wrapper object, and its inner Issue
            // is what the caller gets.
            var redmineIssue = ConnectorHttpClient.FromJsonString<RedmineIssueParent>(responseContent).Issue;
            return redmineIssue;
        }

        public async Task PatchRedmineIssueAsync(int redmineIssueId, PatchRedmineIssue patchRedmineIssue)
        {
            var client = await CreateHttpClient();
            using var httpContent = CreateHttpContent(patchRedmineIssue, "application/json");
            // The PUT response body is not read; success is decided only by the validation inside
            // ExecuteWithErrorHandling.
            await ExecuteWithErrorHandling(() =>
            {
                return client.PutAsync($"issues/{redmineIssueId}.json", httpContent);
            });
        }

        public async Task AddAttachmentAsync(int redmineIssueId, string fileName, byte[] content, string contentType)
        {
            // Two steps: the bytes are first posted to uploads.json, which returns a token; the
            // token is then attached to the issue by a PUT, together with the file name and
            // content type.
            var attachmentReferenceDto = await CreateAttachmentAsync(fileName, content);

            var patchRedmineIssue = new PatchRedmineIssue
            {
                Issue = new Issue
                {
                    Uploads = new List<Upload>
                    {
                        new Upload
                        {
                            Token = attachmentReferenceDto.Upload.Token,
                            FileName = fileName,
                            ContentType = contentType
                        }
                    }
                }
            };

            await PatchRedmineIssueAsync(redmineIssueId, patchRedmineIssue);
        }

        public async Task AddRelatedIssueAsync(int redmineIssueId, int relatedIssue)
        {
            var client = await CreateHttpClient();
            var redmineRelation = new RelationParent
            {
                Relation = new Relation
                {
                    RelatedIssue = relatedIssue
                }
            };
            using var httpContent = CreateHttpContent(redmineRelation, "application/json");
            var response = await this.ExecuteWithErrorHandling(() =>
            {
                // Only RelatedIssue is set on the relation that is posted to the source issue.
                return client.PostAsync($"issues/{redmineIssueId}/relations.json", httpContent);
            });

            this.ValidateResponseAsync(response);
        }

        private async IAsyncEnumerable<RedmineIssue> GetPagedAllRedmineIssuesByUrl(string url, Func<RedmineIssue, bool> wherePredicate)
        {
            // Loops until one of the two exits below; each page is fetched only when the consumer
            // has drained the previous one.
            for (int i = 0; true; i++)
            {
                var redmineIssues = await GetRedmineIssuesByUrl($"{url}&limit={PageSize}&offset={PageSize * i}");
                // An empty page ends the sequence; this also covers an exact multiple of the page
                // size, e.g. 20 issues give full pages at offsets 0 and 10 and an empty page at
                // offset 20.
                if(redmineIssues.TotalCount == 0 || !redmineIssues.Issues.Any()) { yield break; }

                // The predicate filters within each page, so a page can yield fewer than ten
                // issues while paging still continues.
                foreach (var redmineIssue in redmineIssues.Issues.Where(wherePredicate))
                {
                    yield return redmineIssue;
                }

                // A short page is the last one: with 23 issues, offsets 0 and 10 return 10 each,
                // offset 20 returns 3 and the loop stops.
                if(redmineIssues.Issues.Count() < PageSize) { yield break; }
            }
        }

        private static string GetRedmineUrlForIssuesByProjectIdAndTrackerIds(int projectId, int[] trackerIds, string dateTimeAttributeName, DateTime dateTime)
        {
            // A zero project id or a null or empty tracker list is rejected before any request is
            // built.
            if (projectId == 0) { throw new ArgumentException(nameof(projectId)); }
            if (trackerIds == null || !trackerIds.Any()) { throw new ArgumentException(nameof(trackerIds)); }

            var stringBuilder = new StringBuilder();
            stringBuilder.Append("issues");
            stringBuilder.Append('.');
            stringBuilder.Append("json");
            stringBuilder.Append('?');
            stringBuilder.Append("project_id");
            stringBuilder.Append('=');
            stringBuilder.Append(projectId);
            stringBuilder.Append('&');
            stringBuilder.Append("tracker_id");
            stringBuilder.Append('=');
            // Tracker ids are joined with '|', so project 5 with trackers [1, 2] gives
            // "issues.json?project_id=5&tracker_id=1|2&" followed by the date filter.
            stringBuilder.Append(string.Join('|', trackerIds));
            stringBuilder.Append('&');
            stringBuilder.Append(dateTimeAttributeName);
            stringBuilder.Append('=');
            // Percent-encoded ">=", so the filter means on or after the given time.
            stringBuilder.Append("%3E%3D");
            // The 'Z' is written literally; the DateTime is not converted to UTC here.
            stringBuilder.Append(dateTime.ToString("yyyy-MM-ddTHH:mm:ssZ"));
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Builds a relative path such as "projects/demo.json", or
        /// "projects/demo.json?include=trackers" when trackers are requested.
        /// </summary>
        private string GetRedmineProjectUrl(string projectIdentifier, bool includeTracker)
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("projects");
            stringBuilder.Append('/');
            stringBuilder.Append(projectIdentifier);
            stringBuilder.Append('.');
            stringBuilder.Append("json");

            if (includeTracker)
            {
                stringBuilder.Append("?include=");
                stringBuilder.Append("trackers");
            }

            return stringBuilder.ToString();
        }

        private async Task<RedmineIssuesParent> GetRedmineIssuesByUrl(string url)
        {
            var client = await CreateHttpClient();
            var response = await this.ExecuteWithErrorHandling(() =>
            {
                return client.GetAsync(url);
            });

            // A non-success status that reaches this point is reported as
            // FetchRedmineIssuesException, with an empty code if the error code is null.
            if (!response.IsSuccessStatusCode)
            {
                throw new FetchRedmineIssuesException(ErrorCodes.ResponseError_RedmineApi_Issues_Not_Found ?? "", response.StatusCode);
            }

            var responseContent = await response.Content.ReadAsStringAsync();
            var redmineIssues = ConnectorHttpClient.FromJsonString<RedmineIssuesParent>(responseContent);
            return redmineIssues;
        }

        private async Task<AttachmentReferenceDto> CreateAttachmentAsync(string fileName, byte[] content)
        {
            using var byteArrayContent = new ByteArrayContent(content);
            byteArrayContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            // The file name is escaped, so "a b.png" is sent as "a%20b.png"; this call goes
            // through PostAsyncContent, not ExecuteWithErrorHandling, so its errors are not mapped
            // to the Redmine error codes.
            return await PostAsyncContent<AttachmentReferenceDto>($"uploads.json?filename={Uri.EscapeDataString(fileName)}", byteArrayContent, "application/octet-stream");
        }

        public void Initialize(RedmineConfiguration configuration)
        {
            // The configuration object itself is kept and changed below, so the caller sees the
            // added slash and the password task.
            _configuration = configuration;

            if (!string.IsNullOrEmpty(_configuration.ServerUrl) && !_configuration.ServerUrl.EndsWith('/'))
            {
                _configuration.ServerUrl += '/';
            }

            // Decryption starts once and the same task is awaited for every auth header; a
            // configuration that already holds a task keeps it.
            if (_configuration.PasswordTask == null)
                _configuration.PasswordTask = _dataProtectionService.UnprotectAsync(configuration.EncryptedPassword);
        }

        protected async Task<T> PostAsyncContent<T>(string query, HttpContent httpContent, string contentType = "application/json")
        {
            var client = await CreateHttpClient();
            query = FormatQueryString(client.BaseAddress, query);
            // The response is disposed when the method returns, after its body has been read.
            using var response = await client.PostAsync(query, httpContent);
            await ValidateResponseAsync(response);

            var responseContent = await response.Content.ReadAsStringAsync();
            var model = ConnectorHttpClient.FromJsonString<T>(responseContent);

            return model;
        }

        protected virtual async Task<HttpClient> CreateHttpClient()
        {
            // A fresh client is taken from the factory on each call, named by the runtime type,
            // then given the base address and auth header.
            var client = _httpClientFactory.CreateClient(this.GetType().Name);

            try
            {
                client.BaseAddress = new Uri(_configuration.ServerUrl);
            }
            catch (UriFormatException)
            {
                // An unparsable server URL is reported as 412 with a malformed-URL code instead of
                // a UriFormatException.
                throw new HttpClientApiException(ErrorCodes.Validation_ServerUrl_Malformed, HttpStatusCode.PreconditionFailed);
            }

            var basicAuth = await GetAuthHeader();

            client.DefaultRequestHeaders.Authorization = basicAuth;
            return client;
        }

        protected virtual async Task<AuthenticationHeaderValue> GetAuthHeader()
        {
            // Basic auth encodes "username:password" as UTF-8 and then Base64; user "u" with
            // password "p" gives "u:p", sent as "Basic dTpw".
            var credentials = Encoding.UTF8.GetBytes($"{_configuration.Username}:{await _configuration.PasswordTask}");
            return new AuthenticationHeaderValue("Basic", Convert.ToBase64String(credentials));
        }

        protected async Task<HttpResponseMessage> ExecuteWithErrorHandling(Func<Task<HttpResponseMessage>> worker)
        {
            try
            {
                var response = await worker.Invoke();
                await ValidateResponseAsync(response);
                return response;
            }
            catch (OperationCanceledException cex)
            {
                // Cancellation, which includes HttpClient timeouts, is reported as 503 with the
                // connection-not-reachable code.
                _logger.LogError(cex, "Operation cancelled. Redmine API call was cancelled.");
                throw new HttpClientApiException(ErrorCodes.Validation_Redmine_Connection_Not_Reachable, HttpStatusCode.ServiceUnavailable, cex);
            }
            catch (HttpClientApiException hex)
            {
                _logger.LogError(hex, "Exception when Redmine API was called.");
                // A 401 is replaced by a wrong-credentials error without an inner exception; any
                // other HttpClientApiException is rethrown unchanged.
                if (hex.StatusCode == HttpStatusCode.Unauthorized)
                {
                    throw new HttpClientApiException(ErrorCodes.Validation_Redmine_Wrong_Username_Or_Password, HttpStatusCode.Unauthorized);
                }
                throw;
            }
            catch (HttpRequestException hrex)
            {
                _logger.LogError(hrex, "Exception when Redmine API was called.");
                // Transport failures such as DNS or connection errors become 503 with the
                // connection-not-reachable code, keeping the original as the inner exception.
                throw new HttpClientApiException(ErrorCodes.Validation_Redmine_Connection_Not_Reachable, HttpStatusCode.ServiceUnavailable, hrex);
            }
        }

        protected HttpContent CreateHttpContent(object content, string contentType = "application/json")
        {
            // The body is serialized by the base class's ToJsonString and sent as UTF-8; the
            // caller disposes the returned content.
            var json = this.ToJsonString(content);
            var contentStr = new StringContent(json, Encoding.UTF8, contentType);
            return contentStr;
        }
    }
}
