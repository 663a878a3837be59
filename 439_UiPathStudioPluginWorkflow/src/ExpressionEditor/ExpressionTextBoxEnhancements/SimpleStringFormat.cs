/*
 * Scans a flat token list for a string.Format call whose format argument is followed by exactly
 * two known constants, vbCr or vbLf. Each such call is replaced by one token holding the formatted
 * text. Every other token is copied through unchanged.
 */
using System;
using System.Collections.Generic;
using UiPath.Activities.Contracts.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements
{
    public static class SimpleStringFormat
    {
        /// <summary>
        /// Only these keys count as known constants, and each maps to its control character.
        /// </summary>
        private static Dictionary<string, string> _knownConstants = new()
        {
            { "vbCr", "\r" },
            { "vbLf", "\n" },
        };

        public static IEnumerable<string> GetKnownConstants()
        {
            return _knownConstants.Keys;
        }

        public static string GetKnownConstantValue(string constant)
        {
            // Unknown names give null, which the scanner treats as "not a constant".
            if (!_knownConstants.ContainsKey(constant))
                return null;
            return _knownConstants[constant];
        }

        public static FlatExpressionToken[] ConvertSimpleStringFormatToSingleToken(IList<FlatExpressionToken> tokens)
        {
            var result = new List<FlatExpressionToken>();
            int preceedingDepth = 0;
            for (int i = 0; i < tokens.Count; i++)
            {
                // The bound guarantees that tokens i to i+4 exist; the pattern is string/String,
                // Format, a format Argument and two constant Variables.
                if (i < tokens.Count - 4 &&
                    tokens[i].Type == TokenType.Variable)
                {
                    if (tokens[i].StringRepresentation == "string" ||
                        tokens[i].StringRepresentation == "String")
                    {
                        if (tokens[i + 1].Type == TokenType.Variable &&
                            tokens[i + 1].StringRepresentation == "Format" &&
                            tokens[i + 2].Type == TokenType.Argument &&
                            tokens[i + 3].Type == TokenType.Variable)
                        {
                            var knownArgument3 = GetKnownConstantValue(tokens[i + 3].StringRepresentation);
                            if (knownArgument3 != null && tokens[i + 4].Type == TokenType.Variable)
                            {
                                var knownArgument4 = GetKnownConstantValue(tokens[i + 4].StringRepresentation);
                                // The call must end after the second constant, either because the
                                // list ends or because the next token is shallower, so a call with
                                // a third argument is left alone.
                                if (knownArgument4 != null &&
                                    (i + 5 >= tokens.Count || tokens[i + 5].DepthLevel < tokens[i + 4].DepthLevel) &&
                                    TryFormat(tokens[i + 2].StringRepresentation, knownArgument3, knownArgument4, out var formatted))
                                {
                                    // The caller's format token is changed in place and reused.
                                    // For example, String Format "{0}{1}" vbCr vbLf becomes one
                                    // token holding "\r\n", one level deeper than the token kept
                                    // before it.
                                    tokens[i + 2].StringRepresentation = formatted;
                                    tokens[i + 2].DepthLevel = preceedingDepth + 1;
                                    result.Add(tokens[i + 2]);
                                    // Together with the loop increment this skips all five tokens;
                                    // preceedingDepth keeps the depth of the token before the
                                    // call.
                                    i += 4;
                                    continue;
                                }
                            }
                        }
                    }
                }
                result.Add(tokens[i]);
                preceedingDepth = tokens[i].DepthLevel;
            }

            return result.ToArray();
        }

        /// <summary>
        /// A format string that refers to a missing argument, such as "{2}", throws
        /// FormatException, so the call stays unmerged.
        /// </summary>
        private static bool TryFormat(string format, string argument3, string argument4, out string formatted)
        {
            try
            {
                formatted = string.Format(format, argument3, argument4);
                return true;
            }
            catch (FormatException)
            {
                formatted = null;
                return false;
            }
        }
    }
}
