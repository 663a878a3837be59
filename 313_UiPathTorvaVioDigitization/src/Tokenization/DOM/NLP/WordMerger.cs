/*
 * Base for word mergers: Merge hands lists of two or more words to a subclass's MergeWords and
 * materialises the sequence it yields. BuildWord joins pieces into one word, putting Token.Space
 * between pieces except after a piece whose first token is punctuation. The merged word takes its
 * polygon from all pieces and its context and line number from the first.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.NLP
{
    internal abstract class WordMerger
    {
        protected abstract IEnumerable<LineWord> MergeWords(ImmutableArray<LineWord> words, ProcessingSource processingSource);

        public ImmutableArray<LineWord> Merge(ImmutableArray<LineWord> words, ProcessingSource processingSource)
        {
            // Lists of fewer than two words are returned untouched, so subclasses can rely on at
            // least two words.
            if (words.Length < 2)
            {
                return words;
            }

            return MergeWords(words, processingSource).ToImmutableArray();
        }

        protected LineWord BuildWord(ImmutableArray<LineWord> pieces)
        {
            return BuildWordFromSameLineTokens(pieces);
        }

        protected virtual LineWord BuildWordFromSameLineTokens(ImmutableArray<LineWord> pieces)
        {
            ImmutableArray<Token>.Builder tokens = ImmutableArray.CreateBuilder<Token>();

            foreach (LineWord piece in pieces.Take(pieces.Length - 1))
            {
                tokens.AddRange(piece.Tokens);
                // Example: pieces "12", "." and "5" give "12 .5", since no space follows the "."
                // piece.
                if (!char.IsPunctuation(piece.Tokens[0].Char))
                {
                    tokens.Add(Token.Space);
                }
            }

            tokens.AddRange(pieces.Last().Tokens);

            Polygon polygon = pieces.Select(p => p.Polygon).Merge();
            var lineNumber = ComputeLineNumberForMerge(pieces);

            return new LineWord(tokens.ToImmutable(), polygon, pieces.First().Context, lineNumber);
        }

        /// <summary>
        /// Takes the visual line number of the first piece, or -1 when there are no pieces.
        /// </summary>
        protected static int ComputeLineNumberForMerge(IEnumerable<LineWord> pieces) =>
            pieces.Select(lw => lw.VisualLineNumber).DefaultIfEmpty(-1).FirstOrDefault();
    }
}
