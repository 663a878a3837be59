/*
 * Merges the words that DateRegex.GetMatches finds as one date into a single word; the base
 * RegexWordMerger is given that matcher. When the tokens are rebuilt, a space goes between pieces,
 * except that a piece starting with a comma attaches the comma directly to the previous piece and
 * puts the space after it. The polygons are merged, and the context comes from the first piece.
 */
using System.Collections.Immutable;
using System.Linq;

using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.NLP
{
    internal sealed class DateMerger : RegexWordMerger
    {
        public DateMerger()
            : base(DateRegex.GetMatches)
        {
        }

        protected override LineWord BuildWordFromSameLineTokens(ImmutableArray<LineWord> pieces)
        {
            var tokens = ImmutableArray.CreateBuilder<Token>();

            tokens.AddRange(pieces[0].Tokens);

            for (var i = 1; i < pieces.Length; i++)
            {
                var piece = pieces[i];
                // Worked example: the pieces "May", "5" and ",2020" give "May 5, 2020". A piece
                // that is a lone "," gives "May 5," with no space added.
                if (piece.Text[0] == ',')
                {
                    tokens.Add(piece.Tokens.First());

                    if (piece.Tokens.Length > 1)
                    {
                        tokens.Add(Token.Space);

                        for (var j = 1; j < piece.Tokens.Length; j++)
                        {
                            tokens.Add(piece.Tokens[j]);
                        }
                    }
                }
                else
                {
                    tokens.Add(Token.Space);
                    tokens.AddRange(piece.Tokens);
                }
            }

            // The line number is computed by the base class from all pieces, because a date may
            // span visual lines.
            var polygon = pieces.Select(p => p.Polygon).Merge();
            var visualLineNumber = ComputeLineNumberForMerge(pieces);

            return new LineWord(tokens.ToImmutable(), polygon, pieces[0].Context, visualLineNumber);
        }
    }
}
