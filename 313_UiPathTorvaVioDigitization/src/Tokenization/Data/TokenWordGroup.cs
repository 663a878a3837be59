/*
 * Holds a group of one or more words with a type that marks regular text or a table cell or row
 * end. Transform returns a new group whose words are all mapped through the matrix, with the type
 * unchanged.
 */
using System;
using System.Collections.Immutable;
using System.Drawing.Drawing2D;
using Newtonsoft.Json;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.Data
{
    [System.Diagnostics.DebuggerDisplay("{TokenizationDebug.Print(this)}")]
    internal struct TokenWordGroup
    {        
        public readonly ImmutableArray<TokenWord> Words;
        public readonly WordGroupType Type;

        [JsonConstructor]
        public TokenWordGroup(ImmutableArray<TokenWord> words, WordGroupType type)
        {
            // Rejects default and empty arrays. Sections and table mapping rely on every group
            // having a word.
            if (words.IsDefaultOrEmpty) throw new ArgumentException("words array must not be empty", nameof(words));

            Words = words;
            Type = type;
        }              

        public TokenWordGroup Transform(Matrix matrix) {
            return new TokenWordGroup(ImmutableArray.CreateRange(Words, (w, m) => w.Transform(m), matrix), Type);
        }
    }
}
