/*
 * Holds one word: a non-empty token array, an optional polygon and a line number. Transform maps
 * every token's box and the polygon through a matrix and keeps the line number. Placeholder words,
 * such as those for empty table cells and empty pages, use a null polygon and line -1.
 */
using System;
using System.Collections.Immutable;
using Newtonsoft.Json;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Digitization.Utils;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.Data
{
    [System.Diagnostics.DebuggerDisplay("{TokenizationDebug.Print(this)}")]
    internal struct TokenWord
    {
        public readonly ImmutableArray<Token> Tokens;
        public readonly Polygon Polygon;
        public readonly int LineNumber;

        [JsonConstructor]
        public TokenWord(ImmutableArray<Token> tokens, Polygon polygon, int lineNumber)
        {
            // Rejects default and empty arrays, so every word has at least one token.
            if(tokens.IsDefaultOrEmpty) throw new ArgumentException("tokens array must not be empty", nameof(tokens));

            Tokens = tokens;
            Polygon = polygon;
            LineNumber = lineNumber;
        }

        public TokenWord Transform(System.Drawing.Drawing2D.Matrix matrix)
        {
            var transformedTokens = ImmutableArray.CreateRange(Tokens, (t, m) => t.WithBox(t.Box.Transform(m)), matrix);
            // A null polygon stays null after transformation.
            var transformedPolygon = Polygon?.Transform(matrix);

            return new TokenWord(transformedTokens, transformedPolygon, LineNumber);
        }
    }
}
