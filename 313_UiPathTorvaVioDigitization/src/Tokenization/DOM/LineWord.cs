/*
 * Holds one word as a non-empty run of tokens, together with an optional polygon, a font context
 * and a visual line number. The constructor derives the box from the tokens and the text by
 * concatenating the token characters, so both always match the tokens. Rotate transforms each
 * token box and the polygon, then rebuilds the word so that the box and text are re-derived.
 * Equality looks only at the token array.
 */
using System.Collections.Immutable;
using System.Diagnostics;
using System.Drawing.Drawing2D;

using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM
{
    [DebuggerDisplay("{Text}")]
    internal struct LineWord
    {
        public readonly Box Box;

        public readonly Polygon Polygon;

        public readonly ImmutableArray<Token> Tokens;

        public readonly TokenContext Context;

        public readonly string Text;

        public readonly int VisualLineNumber;

        public LineWord(ImmutableArray<Token> tokens, Polygon polygon, TokenContext context, int visualLineNumber)
        {
            if (tokens.IsDefaultOrEmpty)
            {
                // A default or empty token array throws, so Text is never empty and Box always has
                // tokens to union.
                throw new System.ArgumentException("tokens array must not be empty", "tokens");
            }

            this.Tokens = tokens;
            this.Polygon = polygon;
            this.Context = context;
            this.Box = FastBoxUnion.Union(this.Tokens);
            // The builder is sized to the token count because each token contributes exactly one
            // character.
            var sb = StringBuilderCache.Acquire(tokens.Length);
            foreach (var token in this.Tokens)
            {
                sb.Append(token.Char);
            }

            this.Text = StringBuilderCache.GetStringAndRelease(sb);
            this.VisualLineNumber = visualLineNumber;
        }

        public LineWord Rotate(Matrix matrix)
        {
            // Only the token boxes change; characters and OCR data stay as they are, so the
            // rebuilt Text is identical.
            var newTokens = ImmutableArray.CreateRange(this.Tokens, (t, m) => t.WithBox(t.Box.Transform(m)), matrix);
            // A null polygon stays null after rotation.
            var newPolygon = this.Polygon?.Transform(matrix);
            return new LineWord(newTokens, newPolygon, this.Context, this.VisualLineNumber);
        }

        public override string ToString()
        {
            return this.Text;
        }

        public override int GetHashCode()
        {
            // FNV-style offset basis and prime, mixing in the token array and then the polygon,
            // with 0 used for a null polygon.
            var hash = unchecked((int)2166136261);
            hash = (hash * 16777619) + this.Tokens.GetHashCode();
            hash = (hash * 16777619) + (this.Polygon != null ? this.Polygon.GetHashCode() : 0);
            return hash;
        }

        public override bool Equals(object value)
        {
            if (value == null)
            {
                return false;
            }

            // The exact-type check rejects boxed values of any other type before the unboxing
            // cast.
            if (value.GetType() != this.GetType())
            {
                return false;
            }

            return this.IsEqual((LineWord)value);
        }

        public bool Equals(LineWord lineWord)
        {
            return this.IsEqual(lineWord);
        }

        private bool IsEqual(LineWord lineWord)
        {
            // ImmutableArray equality compares the underlying array reference, so two words are
            // equal only when they share the same token array, not merely the same characters.
            return this.Tokens.Equals(lineWord.Tokens);
        }
    }
}
