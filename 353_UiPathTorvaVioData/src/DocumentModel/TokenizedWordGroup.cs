/*
 * Groups consecutive words into a non-empty run with its own type and text span. Rotating and
 * scaling map every word and keep the group's type, length and start offset.
 */
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Data.DocumentModel
{
    internal sealed class TokenizedWordGroup
    {
        public readonly int IndexInText;
        public readonly int Length;
        public readonly WordGroupType Type;
        public readonly ImmutableArray<TokenizedWord> Words;

        public TokenizedWordGroup(ImmutableArray<TokenizedWord> words, WordGroupType type, int length, int indexInText)
        {
            // A group must contain at least one word, and its length and start offset are checked
            // by Check.Positive.
            Check.NotEmpty(words, nameof(words));
            Check.Positive(length, nameof(length));
            Check.Positive(indexInText, nameof(indexInText));

            Words = words;
            Type = type;
            Length = length;
            IndexInText = indexInText;
        }

        internal TokenizedWordGroup Rotate(Rotation rotation, Box pageSize)
        {
            // Every word is rotated against the same page size, which keeps all words of the group
            // in one coordinate frame.
            return new TokenizedWordGroup(Words.Select(w => w.Rotate(rotation, pageSize)).ToImmutableArray(), Type, Length, IndexInText);
        }

        public TokenizedWordGroup Scale(double factor)
        {
            // The text span stays fixed because scaling changes only word geometry.
            return new TokenizedWordGroup(Words.Select(w => w.Scale(factor)).ToImmutableArray(), Type, Length, IndexInText);
        }
    }
}
