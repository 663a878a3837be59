namespace UiPath.Web.Client20_10
{
    using Microsoft.Rest;
    using System;
    using Models;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// The RobotsService operations, sent through the Client20_10 client.
    /// </summary>
    internal partial class RobotsService : IServiceOperations<WebApiClient>, IRobotsService
    {
        public RobotsService(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<AjaxResponse>> AuthenticateWithHttpMessagesAsync(RobotIdentifier body = default(RobotIdentifier), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/Authenticate")
                .WithBody(body);
            return Client.SendAsync<AjaxResponse>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<RobotDetailsDto>> BeginSessionWithHttpMessagesAsync(RobotIdentifier body = default(RobotIdentifier), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/BeginSession")
                .WithBody(body);
            return Client.SendAsync<RobotDetailsDto>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> EndSessionWithHttpMessagesAsync(RobotIdentifier body = default(RobotIdentifier), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/EndSession")
                .WithBody(body);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<ConnectionData>> GetConnectionDataWithHttpMessagesAsync(int? tenantId = default(int?), string domainName = default(string), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/RobotsService/GetConnectionData")
                .Query("tenantId", tenantId)
                .Query("domainName", domainName);
            return Client.SendAsync<ConnectionData>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<Stream>> GetPersistentJobWithHttpMessagesAsync(Guid? persistenceId = default(Guid?), int? resumeVersion = default(int?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/RobotsService/GetPersistentJob")
                .Query("persistenceId", persistenceId)
                .Query("resumeVersion", resumeVersion);
            return Client.SendAsync<Stream>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<IList<PublishedProcess>>> GetProcessesWithHttpMessagesAsync(RobotIdentifier body = default(RobotIdentifier), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/GetProcesses")
                .WithBody(body);
            return Client.SendAsync<IList<PublishedProcess>>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<ConnectionData>> GetSharedConnectionDataWithHttpMessagesAsync(Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/RobotsService/GetSharedConnectionData");
            return Client.SendAsync<ConnectionData>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<HeartbeatResponse>> HeartbeatWithHttpMessagesAsync(HeartbeatPayload body = default(HeartbeatPayload), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/Heartbeat")
                .WithBody(body);
            return Client.SendAsync<HeartbeatResponse>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<HeartbeatResponse>> HeartbeatV2WithHttpMessagesAsync(HeartbeatPayload body = default(HeartbeatPayload), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/HeartbeatV2")
                .WithBody(body);
            return Client.SendAsync<HeartbeatResponse>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<RobotServiceResponse>> StartServiceWithHttpMessagesAsync(RobotServicePayload body = default(RobotServicePayload), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/StartService")
                .WithBody(body);
            return Client.SendAsync<RobotServiceResponse>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> StopServiceWithHttpMessagesAsync(HeartbeatPayload body = default(HeartbeatPayload), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/StopService")
                .WithBody(body);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> SubmitJobStateWithHttpMessagesAsync(IList<HeartbeatDto> body = default(IList<HeartbeatDto>), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/SubmitJobState")
                .WithBody(body);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> SuspendPersistentJobWithHttpMessagesAsync(Stream file, string suspendJobDto, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (file == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "file");
            }
            if (suspendJobDto == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "suspendJobDto");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/SuspendPersistentJob")
                .Form("file", file)
                .Form("suspendJobDto", suspendJobDto);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> UploadScreenshotWithHttpMessagesAsync(Stream file, string robotKey, string jobKey, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (file == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "file");
            }
            if (robotKey == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "robotKey");
            }
            if (jobKey == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "jobKey");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/UploadScreenshot")
                .Form("file", file)
                .Form("robotKey", robotKey)
                .Form("jobKey", jobKey);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }
    }
}
