using UiPath.TorvaVio.Data.DocumentModel;

namespace UiPath.TorvaVio.Data.StringSearch
{
    /// <summary>
    /// A word found by fuzzy search with how far it is from the searched word.
    /// </summary>
    internal class FuzzySearchMatch
    {
        /// <summary>
        /// The document word matched; set by the caller and may be null.
        /// </summary>
        public TokenizedWord Word { get; set; }

        /// <summary>
        /// Edit distance to the searched word
        /// </summary>
        public int Distance { get; set; }

        /// <summary>
        /// The number of word merges required to match the searched word. The value is never 0.
        /// This value is optional and not widely used
        /// </summary>
        public int NumberOfMergesRequired { get; set; }
    }
}
