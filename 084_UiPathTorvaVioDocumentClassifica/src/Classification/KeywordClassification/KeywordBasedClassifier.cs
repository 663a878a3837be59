/*
 * Classifies a document by keyword rules. It loads the stored keyword sets for the configured
 * types, searches the first few pages' text for each set, and returns a data point for the
 * best-scoring set whose every value was found. ExtractDocumentTypes is the entry point; it reads
 * keywords on every call, then runs the synchronous search. MatchToValue builds one extracted
 * value spanning all matches, with a confidence averaged from keyword weight and match position.
 * The result is null when no set fully matches.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.DocumentClassification.Learning.KeywordLearning;
using UiPath.TorvaVio.DocumentClassification.Storage;
using UiPath.TorvaVio.DocumentClassification.Utils;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.DocumentClassification.Classification.KeywordClassification
{
    internal class KeywordBasedClassifier : BaseDocumentClassifier
    {
        /// <summary>
        /// Only text from the first three pages is searched, via GetTruncatedText.
        /// </summary>
        private const int MaxPagesToSearchForTypeKeyword = 3;
        private readonly IKeywordProvider _storage;
        private readonly ImmutableArray<string> _documentTypes;

        public KeywordBasedClassifier(IKeywordProvider storage, ImmutableArray<string> documentTypes)
        {
            Check.NotNull(storage, "storage");
            // At least one type id is required, and only keywords for these ids are considered.
            Check.NotEmpty(documentTypes, "documentTypes");

            _storage = storage;
            _documentTypes = documentTypes;
        }

        public async Task<DocumentTypeDataPoint> ExtractDocumentTypes(TokenizedDocument document, string text, OperationContext context)
        {
            var docTypeInformation = await ReadDocTypeInformation(_documentTypes, _storage, context).ConfigureAwait(false);
            return FindDocumentTypes(document, text, docTypeInformation, context.CancellationToken);
        }

        private static async Task<ImmutableArray<ClassificationInformation>> ReadDocTypeInformation(
            ImmutableArray<string> documentTypes, IKeywordProvider storage, OperationContext context)
        {
            context.CancellationToken.ThrowIfCancellationRequested();
            var ids = new HashSet<string>(documentTypes);
            var allKeywords = await storage.GetKeywords().ConfigureAwait(false);
            var keywords = allKeywords.Where(k => ids.Contains(k.DocumentTypeId));
            // Keyword sets reported empty by IsEmpty are dropped before matching.
            return keywords.Where(i => !i.IsEmpty()).ToImmutableArray();
        }

        private DocumentTypeDataPoint FindDocumentTypes(TokenizedDocument document, string text, ImmutableArray<ClassificationInformation> information, CancellationToken token)
        {
            var firstPageText = document.GetTruncatedText(text, MaxPagesToSearchForTypeKeyword);

            // Flattens every keyword of every type into pairs, highest keyword confidence first.
            // OrderByDescending is stable, so ties keep their input order.
            var sorted = information.SelectMany(i => i.Keywords.Select(k => new
                {
                    Keyword = k,
                    DocumentTypeId = i.DocumentTypeId
                }))
                .OrderByDescending(k => k.Keyword.Confidence);

            ExtractedValue keywordMatchedValue = null;
            string docTypeId = null;

            foreach (var info in sorted)
            {
                var matches = new List<Match>();
                foreach (var keyword in info.Keyword.Values)
                {
                    // Each value gets its own case-insensitive word-boundary regex, and the first
                    // non-empty match in the truncated text counts.
                    var regex = new Regex(KeywordExtractionUtils.GetWordBoundaryExpressions(ImmutableArray.Create(keyword)), RegexOptions.IgnoreCase);
                    token.ThrowIfCancellationRequested();
                    var match = regex.Matches(firstPageText).Cast<Match>().FirstOrDefault(m => m.Length > 0);
                    if (match != null)
                    {
                        matches.Add(match);
                    }
                }

                // A keyword only counts when all its values matched; e.g. for values [a, b],
                // finding only a means it is skipped.
                if (matches.Count == info.Keyword.Values.Length)
                {
                    var value = MatchToValue(matches.ToImmutableArray(), document, info.Keyword);
                    // Strict greater-than keeps the earlier candidate when confidences are equal,
                    // and with the descending sort that is the one with the higher keyword
                    // confidence.
                    if (keywordMatchedValue == null || value.Confidence > keywordMatchedValue.Confidence)
                    {
                        keywordMatchedValue = value;
                        docTypeId = info.DocumentTypeId;
                    }
                }
            }

            if (keywordMatchedValue == null)
            {
                return null;
            }

            // The bounds cover all pages of the document, not just the searched ones.
            return CreateDocumentTypeDataPoint(document, document.Pages, keywordMatchedValue, docTypeId);
        }

        private static ExtractedValue MatchToValue(ImmutableArray<Match> matches, TokenizedDocument document, Keyword keyword)
        {
            var tokens = new List<ValueTokens>();
            foreach (var match in matches)
            {
                tokens.AddRange(ContentReference.CreateReference(document, match.Index, match.Length).Tokens);
            }

            // Several matches are merged into one token group per page and ordered by text
            // position, so the first and last groups give the overall span.
            if (tokens.Count > 1)
            {
                tokens = tokens.GroupBy(t => t.Page).Select(ValueTokens.MergeTokensOnSamePage).OrderBy(t => t.TextStartIndex).ToList();
            }

            var first = tokens.First();
            var last = tokens.Last();

            // E.g. if the first group starts at 20 and the last starts at 90 with length 10, the
            // span length is 80.
            var textLength = last.TextStartIndex + last.TextLength - first.TextStartIndex;
            var content = new ContentReference(first.TextStartIndex, textLength, tokens.ToImmutableArray());

            // Confidence is the mean over matches; each one combines the keyword confidence with a
            // position score from its start index relative to document length.
            var confidence = matches.Select(m => ComputeMatchConfidence(m.Index, document, keyword)).Average();

            return ExtractedValue.AutomaticValue(document, string.Join(" ", matches.Select(m => m.Value)), content, confidence);
        }

        private static float ComputeMatchConfidence(int startIndex, TokenizedDocument document, Keyword keyword)
        {
            var positionConfidence = KeywordUtils.ComputePositionConfidence(startIndex, document.Length);
            return KeywordUtils.ComputeConfidence((float)keyword.Confidence, positionConfidence);
        }
    }
}
