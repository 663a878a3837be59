/*
 * A caller that does no network work: license checks and uploads complete at once, and handwriting
 * extraction returns an empty array. Code can use it through the same interface without contacting
 * the service.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.TorvaVio.Utils.DocumentUnderstandingClient
{
    internal class NoOpDUServerCaller : IDocumentUnderstandingServerCaller
    {
        /// <summary>
        /// All arguments are ignored, including the cancellation token and timeout.
        /// </summary>
        public Task CheckLicense(int pageCount, CancellationToken cancellationToken, System.TimeSpan? timeout)
        {
            return Task.CompletedTask;
        }

        public Task StoreOriginalDocument(string documentPath, CancellationToken token, System.TimeSpan? timeout = null)
        {
            return Task.CompletedTask;
        }

        public Task<ShredResponse[]> ExtractHandwriting(int pageCount, IEnumerable<ShredRequest> handwritingShreds, CancellationToken cancellationToken, System.TimeSpan? timeout)
        {
            return Task.FromResult(System.Array.Empty<ShredResponse>());
        }
    }
}
