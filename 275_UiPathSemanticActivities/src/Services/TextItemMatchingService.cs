/*
 * Picks which of a list of option texts matches a given value, first by cheap string comparisons
 * and only then by asking the value matching service. TryGetItemToSelectAsync maps items to texts,
 * runs that two-stage match, and maps the matched text back to its item.
 */
namespace UiPath.Semantic.Activities.Services
{
    using System.Threading;
    using System.Threading.Tasks;
    using UiPath.Semantic.Activities.Extensions;
    using UiPath.Semantic.Activities.Models;
    using UiPath.Semantic.Activities.Services.Contracts;
    using UiPath.UIAutomationNext.Logger;
    using UiPath.UIAutomationNext.Activities;


    internal class TextItemMatchingService: ITextItemMatchingService
    {
        private readonly IValueMatchingService _valueMatchingService;
        private readonly ITaggedLogger _logger;

        public TextItemMatchingService(IValueMatchingService valueMatchingService, ITaggedLogger logger)
        {
            _valueMatchingService = valueMatchingService;
            _logger = logger;
        }

        public async Task<string> GetSemanticMatchAsync(ValueMatchingRequest request, CancellationToken token)
        {
            // A local hit skips the service call entirely.
            var nonSemanticMatch = GetNonSemanticMatch(request.Value, request.Options);
            if (nonSemanticMatch != null)
            {
                return nonSemanticMatch;
            }

            try
            {
                var match = await _valueMatchingService.GetAsync(request, token);
                // An empty answer from the service is reported as no match, and any exception is
                // logged and also ends as null.
                return match == string.Empty ? null : match;
            }
            catch (Exception e)
            {
                _logger.Exception(e);
            }

            return null;
        }

        public async Task<T> TryGetItemToSelectAsync<T>(T[] items, Func<T, string> getText, string sourceText, CancellationToken token)
        {
            if (items == null || items.Length == 0)
            {
                return default;
            }

            var texts = items.Select(getText).ToArray();
            var match = await GetSemanticMatchAsync(new ValueMatchingRequest { Value = sourceText, Options = texts }, token);
            // The match is located by its text, so if two items yield the same text the first such
            // item is returned.
            var index = match == null ? -1 : Array.IndexOf(texts, match);
            return index < 0 ? default : items[index];
        }

        public string GetNonSemanticMatch(string toMatch, string[] items)
        {
            // Each comparison runs over all items before the next, looser one does; for items
            // ["no", "NO"] and "NO", the exact pass returns "NO" even though the case-insensitive
            // pass would have stopped at "no".
            foreach (var matchFunc in GetSelectItemMatchingFunc())
            {
                var match = items.FirstOrDefault(i => matchFunc(i, toMatch));

                if (match != null)
                {
                    return match;
                }
            }

            return null;
        }

        /// <summary>
        /// Comparisons in order of strictness: exact, ordinal case-insensitive, exact after
        /// trimming, and case-insensitive after trimming.
        /// </summary>
        private static IEnumerable<Func<string, string, bool>> GetSelectItemMatchingFunc()
        {
            yield return (s1, s2) => s1 == s2;
            yield return (s1, s2) => s1.Equals(s2, StringComparison.OrdinalIgnoreCase);
            yield return (s1, s2) => s1.Trim() == s2.Trim();
            yield return (s1, s2) => s1.Trim().Equals(s2.Trim(), StringComparison.OrdinalIgnoreCase);
        }

    }

}
