/*
 * Static helpers for the builder: joining RegExPart items into one pattern, running a pattern over
 * sample text, and turning match offsets into WPF TextRange selections. Match positions are
 * offsets into the text produced by HandleTextEndTerminators. BuildSelectedRanges reads them as
 * TextPointer offsets, which FlowDocumentUtils.AdjustMatches derives from plain offsets. When
 * matching throws, both match methods return one (-1, -1) position instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Documents;
using Properties = global::UiPath.Activities.System.Properties.UiPath_System_Activities;

namespace UiPath.Shared.RegexBuilder.ViewModels
{
    public class RegExUtils
    {
        /// <summary>
        /// Retrieves text
        /// </summary>
        /// <param name="key">
        /// Key for String
        /// </param>
        /// <returns>Localized String</returns>
        public static string GetLocalizedResourceString(string key)
        {
            // ResourceManager.GetString returns null for an unknown key, and that becomes an empty
            // string here.
            return Properties.ResourceManager.GetString(key) ?? string.Empty;
        }

        public static string UpdateFullExpression(System.Collections.ObjectModel.ObservableCollection<RegExPart> parts, string activityName)
        {
            var opStringBuilder = new System.Text.StringBuilder();

            foreach (var currentOp in parts)
            {
                var interimOpPartText = currentOp.AddParanthesesAroundPartText();
                var interimOpQuant = currentOp.BuildQuantifierText();

                // For the Matches and Replace activities, Digit, Anything and AnyWordCharacter
                // parts are wrapped together with their quantifier in a capturing group: a Digit
                // part with value \d and Exactly 3 becomes "(\d{3})" instead of "\d{3}". Any other
                // activity name, or null, gets plain concatenation.
                if (activityName != null)
                {
                    if (activityName == "Matches" || activityName == "Replace")
                    {
                        string toAppend = string.Empty;
                        switch (currentOp.OperationID)
                        {
                            case Constants.Digit:
                                toAppend = "(" + interimOpPartText + interimOpQuant + ")";
                                break;
                            case Constants.Anything:
                                toAppend = "(" + interimOpPartText + interimOpQuant + ")";
                                break;
                            case Constants.AnyWordCharacter:
                                toAppend = "(" + interimOpPartText + interimOpQuant + ")";
                                break;
                            default:
                                toAppend = interimOpPartText + interimOpQuant;
                                break;
                        }
                        opStringBuilder.Append(toAppend);
                        continue;
                    }
                }
                opStringBuilder.Append(interimOpPartText);
                opStringBuilder.Append(interimOpQuant);
            }
            return opStringBuilder.ToString();
        }

        public static List<RegExMatchPosition> GetFullMatchPositions(string inputText, string pattern, RegexOptions options)
        {
            try
            {
                // Each match becomes (Index, Index + Length), so End is exclusive. ToList forces
                // the lazy MatchCollection, so the matching itself runs inside the try.
                return Regex.Matches(HandleTextEndTerminators(inputText), pattern,
                        options)?.Cast<Match>()
                    .Select(m => new RegExMatchPosition(m.Index, m.Index + m.Length))
                    .ToList();
            }
            catch (Exception)
            {
                // An invalid pattern or any other matching failure yields a single (-1, -1)
                // position.
                return new List<RegExMatchPosition>() { new RegExMatchPosition(-1, -1) };
            }
        }

        private static string HandleTextEndTerminators(string inputText)
        {
            // Trailing CR and LF characters are removed and exactly one LF is appended, so
            // "abc\r\n\r\n" and "abc" both become "abc\n"; offsets match the input up to its last
            // non-newline character. A null input throws here and so ends in the (-1, -1) result.
            return $"{inputText.TrimEnd('\r', '\n')}\n";
        }

        public static List<RegExMatchPosition> GetGroupCapturesPositions(string inputText, string pattern, RegexOptions options)
        {
            try
            {
                var matchCollection = Regex.Matches(HandleTextEndTerminators(inputText), pattern,
                    options)?.Cast<Match>();

                var foundMatchPositions = new List<RegExMatchPosition>();

                if (matchCollection != null)
                {
                    foreach (var m in matchCollection)
                    {
                        // Group 0 is the whole match, so its span is added alongside every capture
                        // of each other group, and a group repeated by a quantifier adds one
                        // position per repetition; spans can overlap.
                        foreach (var g in m?.Groups)
                        {
                            foreach (Capture c in ((Group) g)?.Captures)
                            {
                                foundMatchPositions.Add(new RegExMatchPosition(c.Index, c.Index + c.Length));
                            }
                        }
                    }
                }

                return foundMatchPositions;
            }
            catch (Exception)
            {
                return new List<RegExMatchPosition>() { new RegExMatchPosition(-1, -1) };
            }
        }

        public static List<TextRange> BuildSelectedRanges(TextRange textRange, List<RegExMatchPosition> foundMatchPositions)
        {
            var toReturn = new List<TextRange>();

            foreach (var foundMatchPosition in foundMatchPositions)
            {
                // Both offsets count in TextPointer symbols from the range start; when either
                // lands outside the content, GetPositionAtOffset returns null and the match is
                // dropped.
                var startOfSelection = textRange.Start.GetPositionAtOffset(foundMatchPosition.Start, LogicalDirection.Forward);
                var endOfSelection = textRange.Start.GetPositionAtOffset(foundMatchPosition.End, LogicalDirection.Forward);

                if (startOfSelection != null && endOfSelection != null)
                {
                    var selectedTextRange = new TextRange(startOfSelection, endOfSelection);
                    toReturn.Add(selectedTextRange);
                }
            }

            return toReturn;
        }

        public static string GetTemplateRegEx(List<RegExTemplate> templates, string templateKey)
        {
            // Returns the pattern of the first template whose resource key matches, or null when
            // none does.
            var tmpl = templates.Find(t => t.TemplateNameResourceKey == templateKey);

            return tmpl?.TemplateRegEx;
        }
    }
}
