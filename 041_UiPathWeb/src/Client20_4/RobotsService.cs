namespace UiPath.Web.Client20_4
{
    using Microsoft.Rest;
    using System;
    using Models;
    using System.Collections.Generic;
    using System.IO;
    using System.Net.Http;
    using System.Threading;
    using System.Threading.Tasks;
    using HeartbeatPayload = UiPath.Web.Client20_10.Models.HeartbeatPayload;

    /// <summary>
    /// The RobotsService operations, sent through the Client20_4 client.
    /// </summary>
    internal partial class RobotsService : IServiceOperations<WebApiClient>, IRobotsService
    {
        public RobotsService(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<HeartbeatResponse>> HeartbeatWithHttpMessagesAsync(HeartbeatPayload payload, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (payload == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "payload");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/Heartbeat")
                .WithBody(payload);
            return Client.SendAsync<HeartbeatResponse>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<HeartbeatResponse>> HeartbeatV2WithHttpMessagesAsync(HeartbeatPayload payload, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (payload == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "payload");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/HeartbeatV2")
                .WithBody(payload);
            return Client.SendAsync<HeartbeatResponse>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> SubmitJobStateWithHttpMessagesAsync(IList<HeartbeatDto> heartbeats, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (heartbeats == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "heartbeats");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/SubmitJobState")
                .WithBody(heartbeats);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> SuspendPersistentJobWithHttpMessagesAsync(string suspendJobDto, Stream file, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (suspendJobDto == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "suspendJobDto");
            }
            if (file == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "file");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/SuspendPersistentJob")
                .Form("suspendJobDto", suspendJobDto)
                .Form("file", file);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<Stream>> GetPersistentJobWithHttpMessagesAsync(System.Guid persistenceId, int resumeVersion, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/RobotsService/GetPersistentJob")
                .Query("persistenceId", persistenceId)
                .Query("resumeVersion", resumeVersion);
            return Client.SendAsync<Stream>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<IList<PublishedProcess>>> GetProcessesWithHttpMessagesAsync(RobotIdentifier identifier, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (identifier == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "identifier");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/GetProcesses")
                .WithBody(identifier);
            return Client.SendAsync<IList<PublishedProcess>>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<RobotServiceResponse>> StartServiceWithHttpMessagesAsync(RobotServicePayload payload, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (payload == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "payload");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/StartService")
                .WithBody(payload);
            return Client.SendAsync<RobotServiceResponse>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> StopServiceWithHttpMessagesAsync(HeartbeatPayload payload, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (payload == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "payload");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/StopService")
                .WithBody(payload);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<RobotDetailsDto>> BeginSessionWithHttpMessagesAsync(RobotIdentifier identifier, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (identifier == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "identifier");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/BeginSession")
                .WithBody(identifier);
            return Client.SendAsync<RobotDetailsDto>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse> EndSessionWithHttpMessagesAsync(RobotIdentifier identifier, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (identifier == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "identifier");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/EndSession")
                .WithBody(identifier);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<ConnectionData>> GetConnectionDataWithHttpMessagesAsync(int tenantId, string domainName = null, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/RobotsService/GetConnectionData")
                .Query("tenantId", tenantId)
                .Query("domainName", domainName);
            return Client.SendAsync<ConnectionData>(request, customHeaders, cancellationToken);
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

        public Task<HttpOperationResponse<AjaxResponse>> AuthenticateWithHttpMessagesAsync(RobotIdentifier identifier, Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (identifier == null)
            {
                throw new ValidationException(ValidationRules.CannotBeNull, "identifier");
            }
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/Authenticate")
                .WithBody(identifier);
            return Client.SendAsync<AjaxResponse>(request, customHeaders, cancellationToken);
        }
    }
}
