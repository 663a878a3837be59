/*
 * Asynchronous server operations: a license check for a page count, storing the source document,
 * and handwriting extraction from shreds. Each takes a cancellation token and an optional timeout.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.TorvaVio.Utils.DocumentUnderstandingClient
{
    interface IDocumentUnderstandingServerCaller
    {
        Task CheckLicense(int pageCount, CancellationToken cancellationToken, TimeSpan? timeout = null);

        Task StoreOriginalDocument(string documentPath, CancellationToken token, TimeSpan? timeout = null);

        Task<ShredResponse[]> ExtractHandwriting(int pageCount, IEnumerable<ShredRequest> handwritingShreds,
            CancellationToken cancellationToken, TimeSpan? timeout = null);
    }
}
