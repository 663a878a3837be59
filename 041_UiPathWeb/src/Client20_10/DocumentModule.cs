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
    /// The DocumentModule operations, sent through the Client20_10 client.
    /// </summary>
    internal partial class DocumentModule : IServiceOperations<WebApiClient>, IDocumentModule
    {
        public DocumentModule(WebApiClient client)
        {
            Client = client ?? throw new System.ArgumentNullException(nameof(client));
        }

        public WebApiClient Client { get; private set; }

        public Task<HttpOperationResponse<UiPath.Web.Client20_10.Models.ExtractionResult>> ProcessExtractedDataWithHttpMessagesAsync(UiPath.Web.Client20_10.Models.ValidatedExtractedData body = default(UiPath.Web.Client20_10.Models.ValidatedExtractedData), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/DocumentModule/ProcessExtractedData")
                .WithBody(body)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<UiPath.Web.Client20_10.Models.ExtractionResult>(request, customHeaders, cancellationToken);
        }

        public Task<HttpOperationResponse<UiPath.Web.Client20_10.Models.SubmitOperationResultOfExceptionReport>> SubmitExceptionReportWithHttpMessagesAsync(UiPath.Web.Client20_10.Models.ExceptionReport body = default(UiPath.Web.Client20_10.Models.ExceptionReport), long? taskId = default(long?), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new WebApiRequest(HttpMethod.Post, "api/DocumentModule/SubmitExceptionReport")
                .WithBody(body)
                .Query("taskId", taskId)
                .Header("X-UIPATH-OrganizationUnitId", xUIPATHOrganizationUnitId);
            return Client.SendAsync<UiPath.Web.Client20_10.Models.SubmitOperationResultOfExceptionReport>(request, customHeaders, cancellationToken);
        }
    }
}
