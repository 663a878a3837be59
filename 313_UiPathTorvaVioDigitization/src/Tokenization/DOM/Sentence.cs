/*
 * Holds a non-empty run of words forming a sentence. BuildText joins the word texts with single
 * spaces, so "Total" and "due" give "Total due".
 */
using System;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;

using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM
{
    [DebuggerDisplay("{Debug.Print(Words)}")]
    internal struct Sentence
    {
        public readonly ImmutableArray<LineWord> Words;

        public Sentence(ImmutableArray<LineWord> words)
        {
            if (words.IsDefaultOrEmpty)
            {
                // A default or empty array throws, so every sentence has at least one word.
                throw new ArgumentException("words array must not be empty", nameof(words));
            }

            this.Words = words;
        }

        public static string BuildText(Sentence sentence)
        {
            return string.Join(" ", sentence.Words.Select(w => w.Text));
        }
    }
}
