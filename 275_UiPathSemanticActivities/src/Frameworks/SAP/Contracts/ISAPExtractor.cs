/*
 * Contract for one framework's extraction step: it refines collected web elements in a DOM cache
 * and pulls tables out of them, both guided by match data and cancellable.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Frameworks.SAP.Models;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services;
using UiPath.Semantic.Activities.Services.Js;

namespace UiPath.Semantic.Activities.Frameworks.SAP.Contracts
{
    internal interface ISAPExtractor
    {
        Task UpdateElementsAsync(DOMCache cache, WebElementData[] elements, SapMatchData matchData, CancellationToken token);

        Task ExtractTablesAsync(DOMCache cache, WebElementData[] elKvpValue, bool isSource, SapMatchData matchData, CancellationToken token);
    }
}
