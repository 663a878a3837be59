/*
 * Decides whether a group of lines reads as a heading, and splits leading heading lines off a line
 * group, using page geometry, token heights, capitalisation and punctuation. IsHeading first
 * requires every mandatory test, run on the union box and joined text of the lines. Those tests
 * cover vertical band, not right-aligned, capital or digit start, at most 14 words, letter-heavy
 * text, and no symbols or ':', '?', '!'. It then accepts the group if any one cue holds: styling,
 * a centred all-caps title, a title-cased subtitle, or tokens clearly taller than the page
 * average. ExtractHeading applies a stricter per-line test instead. Every alignment test compares
 * the box's left margin with its right margin measured against page width.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Digitization.Tokenization.DOM.NLP.Helpers;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.NLP
{
    internal static class HeadingDetector
    {
        public static bool IsHeading(ImmutableArray<Line> lines, RawPage page)
        {
            // Lines must be non-empty, because StartsWithUpperCaseOrNumber later reads
            // lines[0].Words[0].Text[0] without further checks.
            Check.NotEmpty(lines, nameof(lines));

            // Position and alignment are judged on the union box of all lines, so a multi-line
            // group is placed as one block rather than line by line.
            var headingBox = FastBoxUnion.Union(lines);
            var text = Line.BuildText(lines);

            // The mandatory properties act as a gate; none of the cues below is tried unless all
            // of them pass.
            if (!HasMandatoryProperties(lines, page, headingBox, text))
            {
                return false;
            }

            // One cue is enough; the || chain short-circuits, so the font-size pass, which
            // averages every token on the page, only runs when the cheaper tests fail.
            return HasStyling(lines) ||
                LooksLikeMainTitle(page, headingBox, text) ||
                LooksLikeSubTitle(lines) ||
                HasLargeFontSize(lines.SelectMany(l => l.Words), page);
        }

        /// <summary>
        /// Builds a prefix of heading lines and puts the rest in headinglessLines. Once any line
        /// lands in headinglessLines, the !Any() check sends every later line there too, even one
        /// that passes the test. Example: lines A (heading), B (not), C (heading) give ([A], [B,
        /// C]).
        /// </summary>
        internal static (ImmutableArray<Line> headingLines, ImmutableArray<Line> headinglessLines) ExtractHeading(LineGroup lineGroup, RawPage page)
        {
            ImmutableArray<Line>.Builder headingLines = ImmutableArray.CreateBuilder<Line>();
            ImmutableArray<Line>.Builder headinglessLines = ImmutableArray.CreateBuilder<Line>();

            foreach (Line line in lineGroup.Lines)
            {
                if (IsPartOfHeading(line, page) && !headinglessLines.Any())
                {
                    headingLines.Add(line);
                }
                else
                {
                    headinglessLines.Add(line);
                }
            }

            return (headingLines.ToImmutable(), headinglessLines.ToImmutable());
        }

        /// <summary>
        /// Per-line heading test: no trailing period, tokens more than 3 units taller than the page
        /// average, top inside the vertical band, and a right margin 8.5 to 10 times the left
        /// margin.
        /// </summary>
        private static bool IsPartOfHeading(Line line, RawPage page) => !IsSentence(line) &&
            HasLargeFontSize(line.Words, page) &&
            !IsRightAligned(line.Box, page) &&
            HasProperPosition(line.Box, page) &&
            IsLeftAligned(line.Box, page) &&
            !IsCenterAligned(line.Box, page);

        private static bool HasMandatoryProperties(ImmutableArray<Line> lines, RawPage page, Box sectionBox, string text)
        {
            return HasProperPosition(sectionBox, page) &&
                !IsRightAligned(sectionBox, page) &&
                StartsWithUpperCaseOrNumber(lines) &&
                IsShort(lines) &&
                HasLetters(text) &&
                DoesNotContainInvalidCharacters(text);
        }

        /// <summary>
        /// Example: "3 Results" passes through the digit branch, "results" fails on its lowercase
        /// letter, and "(a)" fails because '(' is neither a letter nor a digit.
        /// </summary>
        private static bool StartsWithUpperCaseOrNumber(ImmutableArray<Line> lines)
        {
            char firstChar = lines[0].Words[0].Text[0];
            return char.IsLetter(firstChar) ? char.IsUpper(firstChar) : char.IsDigit(firstChar);
        }

        /// <summary>
        /// Counts words over all lines together; a group with 15 or more words is never a heading.
        /// </summary>
        private static bool IsShort(ImmutableArray<Line> lines) => lines.Sum(l => l.Words.Length) <= 14;

        /// <summary>
        /// Letters must be over half of all characters, spaces included, and digits under 45% of
        /// the letter count. Example: "Table 12" has 8 characters, 5 letters (&gt; 4) and 2 digits
        /// (&lt; 2.25), so it passes.
        /// </summary>
        private static bool HasLetters(string text)
        {
            int letterCount = text.Count(c => char.IsLetter(c));
            return letterCount > 0.5 * text.Length &&
                text.Count(c => char.IsDigit(c)) < 0.45 * letterCount;
        }

        /// <summary>
        /// char.IsSymbol catches math, currency and modifier symbols such as '+', '$' and '^'; a
        /// single such character or any of ':', '?', '!' rejects the whole text.
        /// </summary>
        private static bool DoesNotContainInvalidCharacters(string text) => !text.Any(c => char.IsSymbol(c) || IsInvalidPunctuation(c));

        private static bool IsInvalidPunctuation(char c)
        {
            switch (c)
            {
                case ':':
                case '?':
                case '!':
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Top must lie within 4% to 83% of page height, both ends inclusive; on a page 1000 high
        /// that is 40 to 830.
        /// </summary>
        private static bool HasProperPosition(Box sectionBox, RawPage page) =>
            sectionBox.Top.LessOrEqual(page.Height * 0.83f) && sectionBox.Top.GreaterOrEqual(page.Height * 0.04f);

        /// <summary>
        /// Compares the right margin with the left margin. Example: page width 600, box from 400 to
        /// 560 gives 40 / 400 = 0.1 &lt; 0.4, so it counts as right-aligned.
        /// </summary>
        private static bool IsRightAligned(Box sectionBox, RawPage page)
        {
            var left = sectionBox.Left;
            var right = page.Width - sectionBox.Right;

            return right / left < 0.4;
        }

        /// <summary>
        /// Only a narrow band of ratios passes. Example: page width 600, left 30: a right edge of
        /// 320 gives 280 / 30 ≈ 9.33 and passes, while a right edge of 300 gives exactly 10 and
        /// fails the strict upper bound.
        /// </summary>
        private static bool IsLeftAligned(Box sectionBox, RawPage page)
        {
            var left = sectionBox.Left;
            var right = page.Width - sectionBox.Right;

            var ratio = right / left;
            return ratio > 8.5 && ratio < 10;
        }

        private static bool HasStyling(ImmutableArray<Line> lines)
        {
            // Words holding any digit token are left out, so numbering such as "2.1" does not
            // lower the share of styled words.
            var words = lines.SelectMany(l => l.Words)
                .Where(w => !w.Tokens.Any(t => char.IsDigit(t.Char)))
                .ToImmutableArray();

            return HasStyle(words, FontStyle.Italic) ||
                HasStyle(words, FontStyle.Bold) ||
                HasStyle(words, FontStyle.Capital);
        }

        /// <summary>
        /// At least 90% of the words must carry the flag; HasFlag tests bits, so a word that is
        /// both bold and italic counts for each style. With no words left, 0 &gt;= 0 holds and the
        /// style is reported.
        /// </summary>
        private static bool HasStyle(ImmutableArray<LineWord> words, FontStyle style) => words.Count(w => w.Context.FontStyle.HasFlag(style)) >= 0.9 * words.Length;

        private static bool LooksLikeMainTitle(RawPage page, Box sectionBox, string text)
        {
            // A main title must be both centred and uppercase in every letter.
            return IsCenterAligned(sectionBox, page) && IsAllUppercase(text);
        }

        private static bool IsCenterAligned(Box sectionBox, RawPage page)
        {
            var left = sectionBox.Left;
            var right = page.Width - sectionBox.Right;

            // The left margin must lie within 0.7 to 1.3 times the right margin. Example: left
            // 100, right 120 gives |0.833 - 1| = 0.167 < 0.3, so the box is centred.
            return Math.Abs(left / right - 1) < 0.3;
        }

        /// <summary>
        /// Non-letters are ignored; HasLetters has already ensured letters exist by the time this
        /// runs from IsHeading.
        /// </summary>
        private static bool IsAllUppercase(string text) => text.Where(c => char.IsLetter(c)).All(c => char.IsUpper(c));

        private static bool LooksLikeSubTitle(ImmutableArray<Line> lines)
        {
            // A group of one word or none never counts as a subtitle.
            if (lines.Sum(l => l.Words.Length) <= 1)
            {
                return false;
            }

            return !IsSentence(lines) && MostWordsStartWithUpperCase(lines);
        }

        private static bool MostWordsStartWithUpperCase(ImmutableArray<Line> lines)
        {
            // Only words of at least four tokens that start with a letter are judged, so short
            // words such as "of" or "the" do not count against title case; the length filter also
            // guarantees Tokens[1] exists.
            var words = lines.SelectMany(l => l.Words)
                .Where(w => w.Tokens.Length >= 4)
                .Where(w => char.IsLetter(w.Tokens[0].Char))
                .ToImmutableArray();

            // At least 80% of the judged words must be capitalised then lowercase. Example:
            // "Annual Report of the Company" judges Annual, Report and Company, all pass, 3 >=
            // 2.4. An all-caps word like "REPORT" fails because its second token is uppercase;
            // with no judged words the test passes.
            return words.Count(w => char.IsUpper(w.Tokens[0].Char) && char.IsLower(w.Tokens[1].Char)) >= 0.8 * words.Length;
        }

        /// <summary>
        /// A group is a sentence here only when the very last token of its last line is a period.
        /// </summary>
        private static bool IsSentence(ImmutableArray<Line> lines)
        {
            return lines.Last().Words.Last().Tokens.Last().Char == '.';
        }

        private static bool IsSentence(Line line)
        {
            return line.Words.Last().Tokens.Last().Char == '.';
        }

        /// <summary>
        /// Average token box height of these words is compared with the average token box height
        /// over the whole page, in the same units.
        /// </summary>
        private static bool HasLargeFontSize(IEnumerable<LineWord> words, RawPage page)
        {
            var fontSize = words.SelectMany(t => t.Tokens).Average(t => t.Box.Height);
            var averageFontSizeInPage = page.Tokens.Average(t => t.Token.Box.Height);
            var difference = ComputeFontSizeDifference(fontSize, averageFontSizeInPage);

            // Difference is signed, so only text more than 3 units larger than the page average
            // counts as large.
            return difference > 3;
        }

        private static double ComputeFontSizeDifference(double fontSize, double averageFontSizeInPage) =>
            fontSize - averageFontSizeInPage;
    }
}
