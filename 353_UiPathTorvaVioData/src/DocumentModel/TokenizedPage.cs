/*
 * Stores one page of the tokenized model as its size, sections, text span, skew and optional
 * metadata. The constructor flattens all words of all sections into one cached array in section,
 * then group, then word order. Range queries narrow down level by level, from sections to word
 * groups to words, and each level keeps only items whose text span overlaps the requested range.
 * Scaling builds a new page through the constructor, so the cached words always match the scaled
 * sections. The most common rotation is chosen by text length.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Data.DocumentModel
{
    internal sealed partial class TokenizedPage
    {
        /// <summary>
        /// This cache is filled once in the constructor and is returned as-is by
        /// GetWordsInSections.
        /// </summary>
        private readonly ImmutableArray<TokenizedWord> _words;

        public readonly int PageIndex;
        public readonly Box Size;
        public readonly ImmutableArray<TokenizedPageSection> Sections;
        public readonly ProcessingSource ProcessingSource;
        public readonly int IndexInText;
        public readonly int TextLength;
        public readonly float SkewAngle;
        public readonly List<Metadata> PageMetadata;

        public ImmutableArray<TokenizedWord> GetWordsInSections()
        {
            return _words;
        }

        public TokenizedPage(int pageIndex, Box pageSize, ImmutableArray<TokenizedPageSection> sections, ProcessingSource processingSource, int length, int indexInText, float skewAngle, List<Metadata> pageMetadata = null)
        {
            Check.Positive(pageIndex, nameof(pageIndex));
            Check.Condition(pageSize != Box.None, nameof(pageSize));
            Check.Positive(length, nameof(length));
            Check.Positive(indexInText, nameof(indexInText));

            PageIndex = pageIndex;
            Size = pageSize;
            Sections = sections;
            ProcessingSource = processingSource;
            TextLength = length;
            IndexInText = indexInText;
            SkewAngle = skewAngle;
            PageMetadata = pageMetadata;
            // The cache is built after Sections is assigned. The order follows the section and
            // group order, not any range.
            _words = Sections
                .SelectMany(section => section.WordGroups)
                .SelectMany(wordGroup => wordGroup.Words)
                .ToImmutableArray();
        }

        public TokenizedPage Scale(double factor)
        {
            // Only the geometry changes: the page box and every section are scaled by the same
            // factor on both axes. Text offsets, lengths, skew and metadata are copied over
            // unchanged.
            return new TokenizedPage(PageIndex, Size.Scale(factor, factor), Sections.Select(s => s.Scale(factor)).ToImmutableArray(), ProcessingSource, TextLength, IndexInText, SkewAngle, PageMetadata);
        }

        public ImmutableArray<TokenizedWord> GetWords(int indexInDocument, int length)
        {
            // Words are filtered a third time against their own span, with the length taken from
            // Text.Length. As a result, a word group that partly overlaps the range gives back
            // only its overlapping words.
            return GetWordGroupsEnumerable(indexInDocument, length).SelectMany(g => g.Words)
                .Where(w => TokenizedDocumentUtils.AreSegmentsOverlapping(w.IndexInText, w.Text.Length, indexInDocument, length))
                .ToImmutableArray();
        }

        public ImmutableArray<TokenizedPageSection> GetSections(int indexInDocument, int length)
        {
            return GetSectionsEnumerable(indexInDocument, length).ToImmutableArray();
        }

        public ImmutableArray<TokenizedWordGroup> GetWordGroups(int indexInDocument, int length)
        {
            return GetWordGroupsEnumerable(indexInDocument, length).ToImmutableArray();
        }

        private IEnumerable<TokenizedWordGroup> GetWordGroupsEnumerable(int indexInDocument, int length)
        {
            return GetSectionsEnumerable(indexInDocument, length).SelectMany(s => s.GetWordGroups(indexInDocument, length));
        }

        private IEnumerable<TokenizedPageSection> GetSectionsEnumerable(int indexInDocument, int length)
        {
            // Overlap is tested on each section's IndexInText and Length against the requested
            // start and length. The result is lazy and is enumerated only by its callers.
            return Sections.Where(s => TokenizedDocumentUtils.AreSegmentsOverlapping(s.IndexInText, s.Length, indexInDocument, length));
        }

        public (TokenizedPage pageWithRotation, Rotation rotation) RotateWithMostCommonRotation()
        {
            // The rotation is computed once and is returned with the rotated page, so callers know
            // which rotation was applied.
            Rotation mostCommonRotation = GetMostCommonRotation();
            return (Rotate(mostCommonRotation), mostCommonRotation);
        } 

        public Rotation GetMostCommonRotation()
        {
            // Sections are grouped by Rotation and each group's Length values are summed. The
            // largest total wins. For example, two None sections of lengths 10 and 5 against one
            // section of another rotation with length 20 give 15 against 20, so the other rotation
            // is chosen. Equal totals keep the group that appears first, and a page with no
            // sections returns Rotation.None.
            return Sections
                .GroupBy(s => s.Rotation)
                .Select(g => new {g.Key, TotalLength = g.Sum(s => s.Length)})
                .OrderByDescending(g => g.TotalLength)
                .FirstOrDefault()?.Key ?? Rotation.None;
        }
    }
}
