/*
 * Contract for a step that takes an already tokenized document with its source content and
 * asynchronously returns a transformed one.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Digitization.Tokenization.Data;

namespace UiPath.TorvaVio.Digitization.Tokenization
{
    internal interface IPostProcessor
    {
        Task<TokenizedContent> PostProcess(TokenizedContent document, Content content, CancellationToken token);
    }
}
