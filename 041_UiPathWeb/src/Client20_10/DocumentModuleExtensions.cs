using System;

namespace UiPath.Web.Client20_10
{
    /// <summary>
    /// Sync and async wrappers over IDocumentModule; each sync method blocks on its async twin, and
    /// each async method passes null custom headers and returns only the deserialized body.
    /// </summary>
    public static class DocumentModuleExtensions
    {
        /// <param name='body'>
        /// </param>
        /// <param name='xUIPATHOrganizationUnitId'>
        /// Organization unit id that the client will impersonate
        /// </param>
        public static UiPath.Web.Client20_10.Models.ExtractionResult ProcessExtractedData(this IDocumentModule operations, UiPath.Web.Client20_10.Models.ValidatedExtractedData body = default(UiPath.Web.Client20_10.Models.ValidatedExtractedData), long? xUIPATHOrganizationUnitId = default(long?))
        {
            // Blocks the calling thread until the request completes; GetAwaiter().GetResult()
            // rethrows the original exception rather than wrapping it in an AggregateException.
            return operations.ProcessExtractedDataAsync(body, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
        }

        /// <param name='body'>
        /// </param>
        /// <param name='xUIPATHOrganizationUnitId'>
        /// Organization unit id that the client will impersonate
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async System.Threading.Tasks.Task<UiPath.Web.Client20_10.Models.ExtractionResult> ProcessExtractedDataAsync(this IDocumentModule operations, UiPath.Web.Client20_10.Models.ValidatedExtractedData body = default(UiPath.Web.Client20_10.Models.ValidatedExtractedData), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            // ConfigureAwait(false) avoids resuming on a captured context, so the blocking sync
            // wrapper does not deadlock on a single-threaded context such as UI or classic
            // ASP.NET.
            using (var _result = await operations.ProcessExtractedDataWithHttpMessagesAsync(body, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
            {
                // Body is read before disposal; the response object is disposed on leaving the
                // using block, so only the deserialized model escapes.
                return _result.Body;
            }
        }

        /// <param name='body'>
        /// </param>
        /// <param name='taskId'>
        /// </param>
        /// <param name='xUIPATHOrganizationUnitId'>
        /// Organization unit id that the client will impersonate
        /// </param>
        public static UiPath.Web.Client20_10.Models.SubmitOperationResultOfExceptionReport SubmitExceptionReport(this IDocumentModule operations, UiPath.Web.Client20_10.Models.ExceptionReport body = default(UiPath.Web.Client20_10.Models.ExceptionReport), long? taskId = default(long?), long? xUIPATHOrganizationUnitId = default(long?))
        {
            // A null taskId is passed through unchanged to the underlying call.
            return operations.SubmitExceptionReportAsync(body, taskId, xUIPATHOrganizationUnitId).GetAwaiter().GetResult();
        }

        /// <param name='body'>
        /// </param>
        /// <param name='taskId'>
        /// </param>
        /// <param name='xUIPATHOrganizationUnitId'>
        /// Organization unit id that the client will impersonate
        /// </param>
        /// <param name='cancellationToken'>
        /// The cancellation token.
        /// </param>
        public static async System.Threading.Tasks.Task<UiPath.Web.Client20_10.Models.SubmitOperationResultOfExceptionReport> SubmitExceptionReportAsync(this IDocumentModule operations, UiPath.Web.Client20_10.Models.ExceptionReport body = default(UiPath.Web.Client20_10.Models.ExceptionReport), long? taskId = default(long?), long? xUIPATHOrganizationUnitId = default(long?), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken))
        {
            // Same pattern as ProcessExtractedDataAsync: null custom headers, context not
            // captured, response disposed after Body is taken.
            using (var _result = await operations.SubmitExceptionReportWithHttpMessagesAsync(body, taskId, xUIPATHOrganizationUnitId, null, cancellationToken).ConfigureAwait(false))
            {
                return _result.Body;
            }
        }
    }
}
