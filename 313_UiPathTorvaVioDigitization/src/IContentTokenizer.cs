/*
 * Declares how content becomes a tokenized document: GetTokenPages yields one page task per page,
 * and TokenizeAsync builds the document from already-produced pages together with the original
 * content.
 */
using System.Collections.Immutable;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Digitization.Tokenization.Data;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;

namespace UiPath.TorvaVio.Digitization
{
    internal interface IContentTokenizer
    {
        Task<TokenizedDocument> TokenizeAsync(ImmutableArray<TokenPage> pages, Content content, CancellationToken token);
        System.Collections.Generic.IEnumerable<PageTask<TokenPage>> GetTokenPages(Content content, CancellationToken token);
    }
}
