namespace UiPath.Web.Client19_4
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

    public partial interface IRobotsService
    {
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<HeartbeatResponse>> HeartbeatWithHttpMessagesAsync(HeartbeatPayload payload, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> SubmitJobStateWithHttpMessagesAsync(IList<HeartbeatDto> heartbeats, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<IList<PublishedProcess>>> GetProcessesWithHttpMessagesAsync(RobotIdentifier identifier, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<RobotServiceResponse>> StartServiceWithHttpMessagesAsync(RobotServicePayload payload, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> StopServiceWithHttpMessagesAsync(HeartbeatPayload payload, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<RobotDetailsDto>> BeginSessionWithHttpMessagesAsync(RobotIdentifier identifier, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> EndSessionWithHttpMessagesAsync(RobotIdentifier identifier, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<ConnectionData>> GetConnectionDataWithHttpMessagesAsync(int tenantId, string domainName = default(string), System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> UploadScreenshotWithHttpMessagesAsync(Stream file, string robotKey, string jobKey, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<IList<RobotCommand>>> SubmitHeartbeatWithHttpMessagesAsync(IList<HeartbeatDto> hbts, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<IList<PublishedProcess>>> GetAssociatedProcessesWithHttpMessagesAsync(string robotKey, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse<IList<RobotDetailsDto>>> GetRobotMappingsWithHttpMessagesAsync(string licenseKey, string machineName, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> AcquireLicenseWithHttpMessagesAsync(RobotIdentifier identifier, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
        System.Threading.Tasks.Task<Microsoft.Rest.HttpOperationResponse> ReleaseLicenseWithHttpMessagesAsync(RobotIdentifier identifier, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<string>> customHeaders = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
    }
}
