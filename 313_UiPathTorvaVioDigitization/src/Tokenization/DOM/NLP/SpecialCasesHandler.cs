/*
 * Decides whether a token run starting with "of" is really "of" glued to the next word. It accepts
 * exactly "ofthe", any run with an uppercase letter right after "of", or a lowercase remainder
 * that the English checker accepts when it rejects the whole run.
 */
using System.Collections.Immutable;

using static UiPath.TorvaVio.Language.SpellCheck;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.NLP
{
    internal static class SpecialCasesHandler
    {
        public static bool IsTwoMergedWordStartingWithOf(ImmutableArray<Token> word)
        {
            // Runs of two or fewer tokens, such as "of" itself, are never split.
            if (word.Length <= 2 || !StartsWithOf(word))
            {
                return false;
            }

            // Only the exact five-token form "ofthe" qualifies here; longer runs such as
            // "otherwise" fall through to the later checks.
            if (word.Length == 5 && word[2].Char == 't' && word[3].Char == 'h' && word[4].Char == 'e')
            {
                return true;
            }

            if (char.IsLetter(word[2].Char))
            {
                // Worked example: "ofJune" is split because a capital letter follows "of".
                if (char.IsUpper(word[2].Char))
                {
                    return true;
                }

                var sb = StringBuilderCache.Acquire();
                foreach (var t in word)
                {
                    sb.Append(t.Char);
                }

                // Worked example: "ofcourse" fails the checker as a whole, and "course" passes, so
                // the result is true. A run that is itself a correct word, such as "often", is
                // kept.
                if (!Checker.IsSpelledCorrectly(sb.ToString(), "eng"))
                {
                    // Removes the two "of" characters so that only the remainder is checked.
                    sb.Remove(0, 2);
                    if (Checker.IsSpelledCorrectly(StringBuilderCache.GetStringAndRelease(sb), "eng"))
                    {
                        return true;
                    }
                }
                else
                {
                    // The builder is released here only on the branch where GetStringAndRelease
                    // was not called.
                    StringBuilderCache.Release(sb);
                }
            }

            return false;
        }

        private static bool StartsWithOf(ImmutableArray<Token> word)
        {
            // Only the "o" is case-insensitive, so "Of" and "of" match but "OF" does not.
            return char.ToLowerInvariant(word[0].Char) == 'o' && word[1].Char == 'f';
        }
    }
}
