/*
 * Contract for tokenizers that produce one page task per page of content; CanProcess reports
 * whether a content type is supported.
 */
using System.Collections.Immutable;
using System.Collections.Generic;
using System.Threading;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Digitization.Tokenization.Data;

namespace UiPath.TorvaVio.Digitization.Tokenization.Raw
{
    internal interface ITokenizer
    {
        IEnumerable<PageTask<RawPage>> Tokenize(string correlationId, Content content, CancellationToken token);

        bool CanProcess(string contentType);
    }
}
