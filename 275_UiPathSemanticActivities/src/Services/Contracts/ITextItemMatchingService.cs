using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.Logger;
using UiPath.UIAutomationNext.Activities;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    /// <summary>
    /// Picks the item of a list that matches a text, by the semantic server or by plain text comparison.
    /// </summary>
    internal interface ITextItemMatchingService
    {
        Task<string> GetSemanticMatchAsync(ValueMatchingRequest request, CancellationToken token);

        /// <summary>
        /// The item whose text (as the selector gives it) matches the source text, or the default
        /// when none does.
        /// </summary>
        Task<T> TryGetItemToSelectAsync<T>(T[] items, Func<T, string> getText, string sourceText, CancellationToken token);

        string GetNonSemanticMatch(string toMatch, string[] items);
    }
}
