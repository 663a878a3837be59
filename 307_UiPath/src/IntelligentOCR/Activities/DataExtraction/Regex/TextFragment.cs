/*
 * Defines a piece of text tagged with its start offset in a larger text, and splits such pieces
 * into lines. SplitFragmentIntoLines splits on "\r\n", then "\n", then "\r". It drops empty
 * pieces, so blank lines vanish, and each line's StartIndex stays absolute in the original text.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.TorvaVio.Utils;

namespace UiPath.IntelligentOCR.Activities.DataExtraction.Regex
{
    internal class TextFragment {
        public int StartIndex { get; }
        public string Text { get; }

        public TextFragment(int startIndex, string text) {
            Check.NotNull(text, nameof(text));
            Check.Positive(startIndex, nameof(startIndex));
            
            StartIndex = startIndex;
            Text = text;
        }
    }

    internal static class TextFragmentExtensions
    {
        private const string WindowsEOL = "\r\n";
        private const string LinuxEOL = "\n";
        private const string MacintoshEOL = "\r";
        
        public static IEnumerable<TextFragment> SplitFragmentIntoLines(TextFragment fragment)
        {
            return fragment.SplitFragment(WindowsEOL)
                           .SelectMany(tf => tf.SplitFragment(LinuxEOL))
                           .SelectMany((tf => tf.SplitFragment(MacintoshEOL)));
        }

        private static IEnumerable<TextFragment> SplitFragment(this TextFragment fragment, string splitter)
        {
            var start = 0;
            int pos;
            // The separator search is ordinal. For example, a fragment at start 10 with text
            // "ab\r\n\r\ncd", split on "\r\n", gives "ab" at 10 and "cd" at 16, and the empty
            // piece between the two breaks is skipped.
            while ((pos = fragment.Text.IndexOf(splitter, start, System.StringComparison.Ordinal)) >= 0)
            {
                var text = fragment.Text.Substring(start, pos - start);
                if (!string.IsNullOrEmpty(text))
                    yield return new TextFragment(fragment.StartIndex + start, text);

                start = pos + splitter.Length;
            }

            var rest = fragment.Text.Substring(start);
            if (!string.IsNullOrEmpty(rest))
                yield return new TextFragment(fragment.StartIndex + start, rest);
        }
    }
}
