using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentUnderstanding.Digitizer.Digitization.RawData;
using UiPath.DocumentUnderstanding.Digitizer.Utils;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.Dom.Normalization
{
    /// <summary>
    /// Represents the normalized form of a DOM page. Normalization means that the page contents
    /// were grouped into <see cref="NormalizedPagePart"/>s, that we know would have words that
    /// are close to each other. Tokens are also normalized. By being close it is meant that the words
    /// belonging to the same part are the same writing direction, are of the same orientation and
    /// it is know which direction the words are reading in.
    /// </summary>
    internal class NormalizedPage
    {
        public readonly ImmutableArray<NormalizedPagePart> Parts;

        /// <summary>
        /// Flattened lazily in part order on every enumeration; nothing is cached.
        /// </summary>
        public IEnumerable<RawWord> Words => Parts.SelectMany(p => p.Words);

        /// <summary>
        /// Tokens follow part order the same way as Words.
        /// </summary>
        public IEnumerable<RawToken> Tokens => Parts.SelectMany(p => p.Tokens);

        public NormalizedPage(ImmutableArray<NormalizedPagePart> parts)
        {
            // Empty pages are rejected, so Words and Tokens always come from at least one part.
            Check.Condition(!parts.IsDefaultOrEmpty, $"{nameof(parts)} array cannot be default or empty");
            Parts = parts;
        }
    }
}
