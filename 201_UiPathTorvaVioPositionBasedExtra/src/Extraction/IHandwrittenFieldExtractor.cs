/*
 * Contract for asynchronously extracting shreds from one page, chosen by its page template index.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TorvaVio.Utils.DocumentUnderstandingClient;

namespace UiPath.TorvaVio.PositionBasedExtraction.Extraction
{
    internal interface IHandwrittenFieldExtractor
    {
        Task<IReadOnlyList<ShredResponse>> ExtractShredsInPage(int pageTemplateIndex);
    }
}
