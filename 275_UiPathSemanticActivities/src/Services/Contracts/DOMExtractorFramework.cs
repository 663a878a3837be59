/*
 * Per-framework DOM extraction: the service hands out an extractor for a DOMFrameworkType, and
 * each extractor reports its features, refines elements in the DOM cache and extracts tables from
 * it.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Frameworks.SAP.Contracts;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface IDOMExtractorFramework
    {
        DOMExtractorFrameworkFeatures GetFeatures();

        Task UpdateElementsAsync(DOMCache cache, CancellationToken token);

        Task ExtractTablesAsync(DOMCache cache, bool isSource, CancellationToken token);
    }

    internal interface IDOMExtractorFrameworkService
    {
        IDOMExtractorFramework GetExtractorService(DOMFrameworkType frameworkType);
    }
}
