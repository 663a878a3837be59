using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization
{
    internal static class TokenExtensions
    {
        /// <summary>
        /// The smallest box that holds the boxes of all the tokens.
        /// </summary>
        public static Box Union(this ImmutableArray<Token> tokens)
        {
            return tokens.Select(t => t.Box).Union();
        }
    }
}
