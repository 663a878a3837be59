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

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<AjaxResponse>> AuthenticateWithHttpMessagesAsync(RobotIdentifier body = default(RobotIdentifier), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/Authenticate")
                .WithBody(body);
            return Client.SendAsync<AjaxResponse>(request, customHeaders, cancellationToken);
        }

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<RobotDetailsDto>> BeginSessionWithHttpMessagesAsync(RobotIdentifier body = default(RobotIdentifier), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/BeginSession")
                .WithBody(body);
            return Client.SendAsync<RobotDetailsDto>(request, customHeaders, cancellationToken);
        }

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> EndSessionWithHttpMessagesAsync(RobotIdentifier body = default(RobotIdentifier), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/EndSession")
                .WithBody(body);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<ConnectionData>> GetConnectionDataWithHttpMessagesAsync(int? tenantId = default(int?), string domainName = default(string), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/RobotsService/GetConnectionData")
                .Query("tenantId", tenantId)
                .Query("domainName", domainName);
            return Client.SendAsync<ConnectionData>(request, customHeaders, cancellationToken);
        }

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<Stream>> GetPersistentJobWithHttpMessagesAsync(Guid? persistenceId = default(Guid?), int? resumeVersion = default(int?), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/RobotsService/GetPersistentJob")
                .Query("persistenceId", persistenceId)
                .Query("resumeVersion", resumeVersion);
            return Client.SendAsync<Stream>(request, customHeaders, cancellationToken);
        }

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<IList<PublishedProcess>>> GetProcessesWithHttpMessagesAsync(RobotIdentifier body = default(RobotIdentifier), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/GetProcesses")
                .WithBody(body);
            return Client.SendAsync<IList<PublishedProcess>>(request, customHeaders, cancellationToken);
        }

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<ConnectionData>> GetSharedConnectionDataWithHttpMessagesAsync(System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Get, "api/RobotsService/GetSharedConnectionData");
            return Client.SendAsync<ConnectionData>(request, customHeaders, cancellationToken);
        }

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<HeartbeatResponse>> HeartbeatWithHttpMessagesAsync(HeartbeatPayload body = default(HeartbeatPayload), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/Heartbeat")
                .WithBody(body);
            return Client.SendAsync<HeartbeatResponse>(request, customHeaders, cancellationToken);
        }

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<HeartbeatResponse>> HeartbeatV2WithHttpMessagesAsync(HeartbeatPayload body = default(HeartbeatPayload), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/HeartbeatV2")
                .WithBody(body);
            return Client.SendAsync<HeartbeatResponse>(request, customHeaders, cancellationToken);
        }

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<RobotServiceResponse>> StartServiceWithHttpMessagesAsync(RobotServicePayload body = default(RobotServicePayload), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/StartService")
                .WithBody(body);
            return Client.SendAsync<RobotServiceResponse>(request, customHeaders, cancellationToken);
        }

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> StopServiceWithHttpMessagesAsync(HeartbeatPayload body = default(HeartbeatPayload), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/StopService")
                .WithBody(body);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> SubmitJobStateWithHttpMessagesAsync(IList<HeartbeatDto> body = default(IList<HeartbeatDto>), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/RobotsService/SubmitJobState")
                .WithBody(body);
            return Client.SendAsync(request, customHeaders, cancellationToken);
        }

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> SuspendPersistentJobWithHttpMessagesAsync(Stream file, string suspendJobDto, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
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

        public System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> UploadScreenshotWithHttpMessagesAsync(Stream file, string robotKey, string jobKey, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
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
