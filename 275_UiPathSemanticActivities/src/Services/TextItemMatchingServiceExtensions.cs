/*
 * Lets callers match plain string arrays by supplying an identity selector, so each item's own
 * text is what gets compared with the source text.
 */
using UiPath.Semantic.Activities.Services.Contracts;

namespace UiPath.Semantic.Activities.Services
{
    internal static class TextItemMatchingServiceExtensions
    {
        public static Task<string> TryGetItemToSelectAsync(this ITextItemMatchingService service, string[] items, string sourceText, CancellationToken token)
        {
            return service.TryGetItemToSelectAsync(items, s => s, sourceText, token);
        }
    }
}
