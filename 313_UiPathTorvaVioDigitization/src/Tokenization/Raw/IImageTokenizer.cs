/*
 * Contract for OCR'ing a single image stream into one raw page.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.TorvaVio.Digitization.Tokenization.Raw
{
    internal interface IImageTokenizer
    {
        Task<RawPage> TokenizeImage(string correlationId, Stream content, CancellationToken token);
    }
}
