/*
 * Represents one section of a page as a non-empty list of word groups with a type, language, text
 * span, rotation and skew. Rotating and scaling return new sections built from transformed word
 * groups and keep the text span unchanged.
 */
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Data.DocumentModel
{
    internal sealed class TokenizedPageSection
    {
        /// <summary>
        /// This code stands in for a language that is null or empty.
        /// </summary>
        private const string UndefinedLanguageCode = "und";
        public readonly int IndexInText;
        public readonly string Language;
        public readonly int Length;
        public readonly Rotation Rotation;
        public readonly float SkewAngle;
        public readonly SectionType Type;
        public readonly ImmutableArray<TokenizedWordGroup> WordGroups;

        public TokenizedPageSection(ImmutableArray<TokenizedWordGroup> wordGroups, SectionType type, string language, int length, int indexInText, Rotation rotation = Rotation.None, float skewAngle = 0)
        {
            // The validation rejects a section with no word groups, as well as invalid length and
            // start offset values.
            Check.NotEmpty(wordGroups, nameof(wordGroups));
            Check.Positive(length, nameof(length));
            Check.Positive(indexInText, nameof(indexInText));

            WordGroups = wordGroups;
            Type = type;
            Language = string.IsNullOrEmpty(language) ? UndefinedLanguageCode : language;
            Length = length;
            IndexInText = indexInText;
            Rotation = rotation;
            SkewAngle = skewAngle;
        }

        public ImmutableArray<TokenizedWordGroup> GetWordGroups(int indexInDocument, int length)
        {
            // This keeps the groups whose IndexInText and Length span overlaps the requested
            // range, in their stored order.
            return WordGroups.Where(g => TokenizedDocumentUtils.AreSegmentsOverlapping(g.IndexInText, g.Length, indexInDocument, length)).ToImmutableArray();
        }

        internal TokenizedPageSection Rotate(Rotation rotation, Box pageSize)
        {
            // Each word group is rotated against the given page size. The section's Rotation
            // becomes RotateAngle of the old value with the given rotation, and type, language,
            // span and skew are copied.
            return new TokenizedPageSection(WordGroups.Select(g => g.Rotate(rotation, pageSize)).ToImmutableArray(), Type, Language, Length, IndexInText, Rotation.RotateAngle(rotation), SkewAngle);
        }

        public TokenizedPageSection Scale(double factor)
        {
            // Only the word geometry is scaled. Rotation and text span are unchanged because
            // scaling does not move text offsets.
            return new TokenizedPageSection(WordGroups.Select(g => g.Scale(factor)).ToImmutableArray(), Type, Language, Length, IndexInText, Rotation, SkewAngle);
        }
    }
}
