/*
 * Builds a Schema from a DOM extraction request, with an overload that takes explicit DOMSettings;
 * both are cancellable.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface IDOMExtractorService
    {
        Task<Schema> GetSchemaAsync(ExtractDOMRequest request, CancellationToken token);

        Task<Schema> GetSchemaAsync(ExtractDOMRequest request, DOMSettings settings, CancellationToken token);
    }
}
