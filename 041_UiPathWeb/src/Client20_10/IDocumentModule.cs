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

    public partial interface IDocumentModule
    {
        Task<HttpOperationResponse<UiPath.Web.Client20_10.Models.ExtractionResult>> ProcessExtractedDataWithHttpMessagesAsync(UiPath.Web.Client20_10.Models.ValidatedExtractedData body = default(UiPath.Web.Client20_10.Models.ValidatedExtractedData), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
        Task<HttpOperationResponse<UiPath.Web.Client20_10.Models.SubmitOperationResultOfExceptionReport>> SubmitExceptionReportWithHttpMessagesAsync(UiPath.Web.Client20_10.Models.ExceptionReport body = default(UiPath.Web.Client20_10.Models.ExceptionReport), long? taskId = default(long?), long? xUIPATHOrganizationUnitId = default(long?), Dictionary<string, List<string>> customHeaders = null, CancellationToken cancellationToken = default(CancellationToken));
    }
}
