/*
 * Pairs a document id with a cancellation token that Content's async factories use for the id and
 * for checking cancellation.
 */
using System.Threading;

namespace UiPath.TorvaVio.Data
{
    internal class OperationContext
    {
        public readonly string DocumentId;
        public readonly CancellationToken CancellationToken;

        public OperationContext(string documentId, CancellationToken cancellationToken)
        {
            DocumentId = documentId;
            CancellationToken = cancellationToken;
        }
    }
}
