using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Results;

namespace UiPath.DocumentProcessing.Contracts.Extensions.TextProjection
{
    /// <summary>
    /// The text of a document laid out as it is seen: each visual line of a page becomes one line
    /// of text, its words in left-to-right order, so text that reads across columns stays on one
    /// line.
    /// </summary>
    public interface IDocumentTextProjection
    {
        string ProjectedText { get; }

        /// <summary>
        /// The words that the span of the projected text touches, as a reference into the
        /// document's own text.
        /// </summary>
        ResultsContentReference CreateContentReference(int projectedStartIndex, int projectedLength);
    }

    public static class DocumentTextProjectionExtensions
    {
        /// <summary>
        /// Projects the pages inside the bounds (all pages when the bounds are null); lines are
        /// separated by a line feed, words by a space.
        /// </summary>
        public static IDocumentTextProjection GetVisualTextProjection(this Document document, ResultsDocumentBounds bounds)
        {
            if (document == null)
            {
                throw new ArgumentNullException(nameof(document));
            }

            var pages = (document.Pages ?? new Page[0])
                .Where(p => bounds == null || (p.PageIndex >= bounds.StartPage && p.PageIndex < bounds.StartPage + bounds.PageCount));
            return new DocumentTextProjection(pages);
        }
    }

    internal class DocumentTextProjection : IDocumentTextProjection
    {
        private readonly List<(int ProjectedIndex, Word Word, Page Page)> _words = new List<(int, Word, Page)>();

        public DocumentTextProjection(IEnumerable<Page> pages)
        {
            var text = new StringBuilder();
            foreach (var page in pages)
            {
                var lines = (page.Sections ?? new PageSection[0])
                    .SelectMany(s => s.WordGroups ?? new WordGroup[0])
                    .SelectMany(g => g.Words ?? new Word[0])
                    .Where(w => !string.IsNullOrEmpty(w.Text))
                    .GroupBy(w => w.VisualLineNumber)
                    .OrderBy(l => l.Key);

                foreach (var line in lines)
                {
                    if (text.Length > 0)
                    {
                        text.Append('\n');
                    }

                    var first = true;
                    foreach (var word in line.OrderBy(w => w.Box?.Left ?? 0))
                    {
                        if (!first)
                        {
                            text.Append(' ');
                        }
                        first = false;
                        _words.Add((text.Length, word, page));
                        text.Append(word.Text);
                    }
                }
            }

            ProjectedText = text.ToString();
        }

        public string ProjectedText { get; }

        public ResultsContentReference CreateContentReference(int projectedStartIndex, int projectedLength)
        {
            var end = projectedStartIndex + projectedLength;
            var touched = _words
                .Where(w => w.ProjectedIndex < end && w.ProjectedIndex + w.Word.Text.Length > projectedStartIndex)
                .ToArray();
            if (touched.Length == 0)
            {
                return new ResultsContentReference { TextStartIndex = 0, TextLength = 0, Tokens = new ResultsValueTokens[0] };
            }

            var start = touched.Min(w => w.Word.IndexInText);
            var stop = touched.Max(w => w.Word.IndexInText + w.Word.Text.Length);
            var tokens = touched
                .GroupBy(w => w.Page)
                .Select(g =>
                {
                    var pageStart = g.Min(w => w.Word.IndexInText);
                    var pageStop = g.Max(w => w.Word.IndexInText + w.Word.Text.Length);
                    return new ResultsValueTokens(pageStart, pageStop - pageStart, g.Key.PageIndex,
                        (float)(g.Key.Size?.Width ?? 0), (float)(g.Key.Size?.Height ?? 0),
                        g.Select(w => w.Word.Box).ToArray());
                })
                .ToArray();

            return new ResultsContentReference { TextStartIndex = start, TextLength = stop - start, Tokens = tokens };
        }
    }
}
