/*
 * Fills a DOM cache with tables found by computer vision; cancellable.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    internal interface IDOMTableExtractionService
    {
        Task CollectTablesByCVAsync(DOMCache cache, CancellationToken token);
    }
}
