using System.Collections.Immutable;
using UiPath.DocumentUnderstanding.Digitizer.Digitization.RawData;

namespace UiPath.DocumentUnderstanding.Digitizer.Digitization.Dom.Normalization
{
    /// <summary>
    /// A group of words of one writing direction and orientation, with their tokens.
    /// </summary>
    internal class NormalizedPagePart
    {
        public ImmutableArray<RawWord> Words { get; }
        public ImmutableArray<RawToken> Tokens { get; }

        public NormalizedPagePart(ImmutableArray<RawWord> words, ImmutableArray<RawToken> tokens)
        {
            Words = words;
            Tokens = tokens;
        }
    }
}
