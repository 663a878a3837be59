/*
 * Turns the builder's list of regex parts into one pattern and maps regex hits back to character
 * offsets in a WPF text box. UpdateFullExpression joins each part's operation text and quantifier
 * text and adds capture groups. GetFullMatchPositions and GetGroupCapturesPositions run a pattern
 * over the text with its line breaks normalised and shift each index by GetLineOffset.
 * BuildSelectedRanges then turns those shifted offsets into TextRange objects anchored at the
 * start of a range. An invalid pattern yields a single (-1, -1) position instead of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureRegexes.Builder.Templates;
using UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureRegexes.Builder.ViewModels;
using UiPath.IntelligentOCR.Activities.Design.Properties;

namespace UiPath.IntelligentOCR.Activities.Design.DocumentExtraction.ConfigureRegexes.Builder
{
    internal static class RegExUtils
    {
        /// <summary>
        /// Resource keys are looked up with a "Regex_" prefix, so passing "Foo" reads "Regex_Foo".
        /// A missing key gives an empty string, not null.
        /// </summary>
        public static string GetLocalizedResourceString(string key)
        {
            return UiPath_IntelligentOCR_Activities_Design.ResourceManager.GetString("Regex_" + key) ?? string.Empty;
        }

        /// <summary>
        /// Builds the pattern in collection order: each part contributes its operation text and
        /// then its quantifier text, and parts with Capture set are wrapped in a group. With
        /// explicit capture the groups are named group1, group2 and so on, counting only captured
        /// parts. For example, a captured literal "ab", an uncaptured part whose value is \d, and a
        /// captured one-of "xy", each quantified exactly once, give
        /// "(?&lt;group1&gt;ab)\d(?&lt;group2&gt;[xy])". Without explicit capture, plain "(" groups
        /// are used. A captured part with a blank value still adds "()".
        /// </summary>
        public static string UpdateFullExpression(System.Collections.ObjectModel.ObservableCollection<RegExPart> parts, bool isExplicitCaptureEnabled)
        {
            int captureGroupIndex = 1;
            var fullExpressionBuilder = new StringBuilder();
            foreach (RegExPart part in parts)
            {
                string operationText = part.AddParanthesesAroundPartText();
                string quantifierText = part.BuildQuantifierText();

                if (part.Capture)
                {
                    // The post-increment names the group with the current number and only then
                    // advances the counter.
                    fullExpressionBuilder.Append(isExplicitCaptureEnabled ? $"(?<group{captureGroupIndex++}>" : "(");
                }
                
                fullExpressionBuilder.Append(operationText);
                fullExpressionBuilder.Append(quantifierText);

                if (part.Capture)
                {
                    fullExpressionBuilder.Append(")");
                }
            }
            return fullExpressionBuilder.ToString();
        }

        /// <summary>
        /// Each match index is shifted by GetLineOffset of the text before the match start, and its
        /// end by GetLineOffset of the text before the match end, so newlines ahead of a position
        /// push it further along.
        /// </summary>
        public static List<RegExMatchPosition> GetFullMatchPositions(string inputText, string pattern, RegexOptions options)
        {
            // Any exception, such as one from an invalid pattern, returns a one-item list holding
            // (-1, -1) rather than an empty list.
            try
            {
                // "\r\n" collapses to "\n" before matching so the pattern sees single-character
                // line breaks. A lone "\r" is kept here, unlike in GetGroupCapturesPositions.
                string inputTextWithoutLineTerminators = inputText.Replace("\r\n", "\n");

                var matches = Regex.Matches(inputTextWithoutLineTerminators, pattern, options);

                return matches?
                    .Cast<Match>()
                    .Select(m =>
                    {
                        int startLineOffset = GetLineOffset(inputTextWithoutLineTerminators.Substring(0, m.Index));
                        int endLineOffset = GetLineOffset(inputTextWithoutLineTerminators.Substring(0, m.Index + m.Length));
                        return new RegExMatchPosition(m.Index + startLineOffset, m.Index + m.Length + endLineOffset);

                    })
                    .ToList();
            }
            catch
            {
                // The pattern might be invalid
                return new List<RegExMatchPosition>() { new RegExMatchPosition(-1, -1) };
            }
        }

        /// <summary>
        /// Reports every capture of groups 1 and up and skips group 0, which is the whole match. A
        /// group repeated by a quantifier contributes one position per capture, and a group that
        /// took no part in a match adds nothing.
        /// </summary>
        public static List<RegExMatchPosition> GetGroupCapturesPositions(string inputText, string pattern, RegexOptions options)
        {
            try
            {
                // Every "\r" is removed, not only the ones that come before "\n".
                string inputTextWithoutLineTerminators = Regex.Replace(inputText, "\r", "");

                var matches = Regex.Matches(inputTextWithoutLineTerminators, pattern, options)?.Cast<Match>();
                List<RegExMatchPosition> foundCapturesPositions = new List<RegExMatchPosition>();
                foreach (Match match in matches)
                {
                    for (int groupIndex = 1; groupIndex < match.Groups.Count; groupIndex++)
                    {
                        foreach (Capture capture in match.Groups[groupIndex].Captures)
                        {
                            int startLineOffset = GetLineOffset(inputTextWithoutLineTerminators.Substring(0, capture.Index));
                            int endLineOffset = GetLineOffset(inputTextWithoutLineTerminators.Substring(0, capture.Index + capture.Length));
                            foundCapturesPositions.Add(new RegExMatchPosition(capture.Index + startLineOffset, capture.Index + capture.Length + endLineOffset));
                        }
                    }
                }
                return foundCapturesPositions;
            }
            catch
            {
                // The pattern might be invalid
                return new List<RegExMatchPosition>() { new RegExMatchPosition(-1, -1) };
            }
        }

        /// <summary>
        /// Counts the "\n" characters in the text. Outside the early return the result is three per
        /// newline, so "a\nb\nc", which has two newlines, gives 6. Callers add this value to a
        /// regex index to get an offset for the text box.
        /// </summary>
        public static int GetLineOffset(string text)
        {
            var matches = Regex.Matches(text, "\n");
            int newLinesCount = matches.Count;
            
            var match = matches?.Cast<Match>().Any(m => m.Value == text);
            if (match != null && match == true && newLinesCount > 1)
                return 0;


            return newLinesCount * 2 + newLinesCount;

            
        }

        /// <summary>
        /// Offsets are counted in WPF symbols forward from textRange.Start. When
        /// GetPositionAtOffset cannot reach a position it returns null and that match is skipped,
        /// so the result can be shorter than the input list.
        /// </summary>
        public static List<System.Windows.Documents.TextRange> BuildSelectedRanges(System.Windows.Documents.TextRange textRange, List<RegExMatchPosition> foundMatchPositions)
        {
            var selectedMatchRanges = new List<System.Windows.Documents.TextRange>();
            foreach (RegExMatchPosition match in foundMatchPositions)
            {
                var matchStartPointer = textRange.Start.GetPositionAtOffset(match.Start, System.Windows.Documents.LogicalDirection.Forward);
                var matchEndPointer = textRange.Start.GetPositionAtOffset(match.End, System.Windows.Documents.LogicalDirection.Forward);

                if (matchStartPointer != null && matchEndPointer != null)
                {
                    var foundMatchRange = new System.Windows.Documents.TextRange(matchStartPointer, matchEndPointer);
                    selectedMatchRanges.Add(foundMatchRange);
                }
            }
            return selectedMatchRanges;
        }

        /// <summary>
        /// Returns the pattern of the first template whose resource key equals templateKey, or null
        /// when none matches.
        /// </summary>
        public static string GetTemplateRegEx(List<RegExTemplate> templates, string templateKey)
        {
            return templates.Find(t => t.TemplateNameResourceKey == templateKey)?.TemplateRegEx;
        }
    }
}
