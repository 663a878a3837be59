/*
 * Splits a column's lines, in order, into consecutive groups by font. A new group starts when the
 * next line's font differs from the current group's. Two comparisons are made: the group's last
 * word against the line's first word, then the group's latest multi-token word against the line's
 * first multi-token word. Fonts differ when the names differ or the sizes differ by more than 20%
 * of the group-side size.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders
{
    internal static class LinesByProperties
    {
        /// <summary>
        /// lines must be non-empty, because lines[0] is read unconditionally.
        /// </summary>
        public static ImmutableArray<LineGroup> GroupByProperties(ImmutableArray<Line> lines)
        {
            var result = ImmutableArray.CreateBuilder<LineGroup>();
            var currentGroup = ImmutableArray.CreateBuilder<Line>();
            currentGroup.Add(lines[0]);

            for (int i = 1; i < lines.Length; i++)
            {
                var line = lines.ElementAt(i);
                if (!AreSameGroup(currentGroup, line))
                {
                    result.Add(new LineGroup(currentGroup.ToImmutable()));
                    currentGroup = ImmutableArray.CreateBuilder<Line>();
                }

                currentGroup.Add(line);
            }

            result.Add(new LineGroup(currentGroup.ToImmutable()));
            return result.ToImmutable();
        }

        private static bool AreSameGroup(ImmutableArray<Line>.Builder group, Line line)
        {
            // Every line must have at least one word, because Last and First are called on Words.
            if (HaveDifferentFont(group.Last().Words.Last(), line.Words.First()))
            {
                return false;
            }

            return !HaveDifferentFont(group, line);
        }
        /// <summary>
        /// Single-token words are skipped on both sides. If either side has no word with more than
        /// one token, the fonts count as not different.
        /// </summary>
        private static bool HaveDifferentFont(ImmutableArray<Line>.Builder group, Line line)
        {
            LineWord? currentWord = null;
            // Scans backwards from the group's last line and last word, so the most recent
            // multi-token word is the one compared.
            for (int j = group.Count - 1; j >= 0; j--)
            {
                for (int k = group[j].Words.Length - 1; k >= 0; k--)
                {
                    var word = group[j].Words[k];
                    if (word.Tokens.Count() > 1)
                    {
                        currentWord = word;
                        break;
                    }
                }

                if (currentWord.HasValue)
                {
                    break;
                }
            }

            if (!currentWord.HasValue)
            {
                return false;
            }

            LineWord? lastWord = null;
            for (int j = 0; j < line.Words.Length; j++)
            {
                if (line.Words[j].Tokens.Count() > 1)
                {
                    lastWord = line.Words[j];
                    break;
                }
            }

            if (!lastWord.HasValue)
            {
                return false;
            }

            return HaveDifferentFont(currentWord.Value, lastWord.Value);
        }

        private static bool HaveDifferentFont(LineWord current, LineWord last)
        {
            // When both font sizes equal -1, the words count as the same font, whatever their
            // names.
            if (Math.Abs(current.Context.FontSize - -1) < float.Epsilon && Math.Abs(last.Context.FontSize - -1) < float.Epsilon)
            {
                return false;
            }

            if (last.Context.FontName != current.Context.FontName)
            {
                return true;
            }

            // The threshold is taken from the group-side word, so the test is not symmetric.
            // Example: sizes 10 and 12.5 differ by 2.5, which exceeds 2, so they differ; sizes 10
            // and 11.5 differ by 1.5, so they match.
            float difference = Math.Abs(last.Context.FontSize - current.Context.FontSize);
            var threshold = Math.Abs(current.Context.FontSize * .2f);

            return difference > threshold;
        }
    }
}
