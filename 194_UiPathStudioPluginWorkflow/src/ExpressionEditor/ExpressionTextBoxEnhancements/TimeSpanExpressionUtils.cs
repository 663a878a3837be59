/*
 * Recognizes TimeSpan values written as a literal string, as a TimeSpan factory call with one
 * number, or as a TimeSpan constructor call with integer arguments. The two token-based methods
 * take the flat token sequence of an already tokenized expression and match it purely by token
 * count, type and text. Each method reports success through its bool result and the value through
 * ts.
 */
using System;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using UiPath.Activities.Contracts.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements
{
    internal static class TimeSpanExpressionUtils
    {
        /// <summary>
        /// Exact formats tried first: hours, minutes and seconds, optionally with a day prefix and
        /// a fraction of up to seven digits; for example 1.02:03:04.5 matches the fourth.
        /// </summary>
        static readonly string[] Formats = {
            "hh\\:mm\\:ss",
            "hh\\:mm\\:ss\\.FFFFFFF",
            "d\\.hh\\:mm\\:ss",
            "d\\.hh\\:mm\\:ss\\.FFFFFFF"
        };

        public static bool TryParseLiteral(string literal, out TimeSpan ts)
        {
            // Blank input returns false with ts left at MinValue; on other failures ts holds
            // whatever the last parse attempt left.
            ts = TimeSpan.MinValue;
            if (string.IsNullOrWhiteSpace(literal))
                return false;

            if (TimeSpan.TryParseExact(literal, Formats, null, out ts))
                return true;
            // Input outside the exact formats falls back to a culture-aware parse, but only when
            // it contains a colon, so a bare number such as 5 is not read as days.
            if (literal.Contains(":") && TimeSpan.TryParse(literal, out ts))
                return true;
            return false;
        }

        public static bool TryParseBuildMethods(FlatExpressionToken[] tokens, out TimeSpan ts)
        {
            // Matches exactly three tokens: the TimeSpan class, a member name and a number, as in
            // TimeSpan.FromMinutes(1.5), which yields 90 seconds.
            if (tokens.Length == 3
                && tokens[0].Type == TokenType.ClassReference
                && tokens[0].StringRepresentation == nameof(TimeSpan)
                && tokens[1].Type == TokenType.ClassReference
                && tokens[2].Type == TokenType.Number)
            {
                if (ExpressionUtils.TryGetDouble(tokens[2], out var d))
                {
                    switch (tokens[1].StringRepresentation)
                    {
                        case nameof(TimeSpan.FromMinutes):
                            ts = TimeSpan.FromMinutes(d);
                            return true;
                        case nameof(TimeSpan.FromDays):
                            ts = TimeSpan.FromDays(d);
                            return true;
                        case nameof(TimeSpan.FromHours):
                            ts = TimeSpan.FromHours(d);
                            return true;
                        case nameof(TimeSpan.FromMilliseconds):
                            ts = TimeSpan.FromMilliseconds(d);
                            return true;
                        case nameof(TimeSpan.FromSeconds):
                            ts = TimeSpan.FromSeconds(d);
                            return true;
                        default:
                            ts = default;
                            return false;
                    }
                }

                // FromTicks takes a whole tick count, so its argument is read as a long.
                if (tokens[1].StringRepresentation == nameof(TimeSpan.FromTicks)
                    && ExpressionUtils.TryGetLong(tokens[2], out var l))
                {
                    ts = TimeSpan.FromTicks(l);
                    return true;
                }
            }

            ts = default;
            return false;
        }

        public static bool TryParseConstructors(FlatExpressionToken[] tokens, out TimeSpan ts)
        {
            // Expects a non-empty token array whose first token is the TimeSpan constructor,
            // followed by one token per argument.
            if (tokens[0].StringRepresentation == nameof(TimeSpan)
                && tokens[0].Type == TokenType.Constructor)
            {
                // Five tokens mean days, hours, minutes and seconds, and six add milliseconds; for
                // example TimeSpan(1, 2, 3, 4) gives 1.02:03:04.
                if ((tokens.Length == 5 || tokens.Length == 6) 
                    && ExpressionUtils.TryGetInt(tokens[1], out var d)
                    && ExpressionUtils.TryGetInt(tokens[2], out var h)
                    && ExpressionUtils.TryGetInt(tokens[3], out var m)
                    && ExpressionUtils.TryGetInt(tokens[4], out var s))
                {
                    if (tokens.Length == 6)
                    {
                        // A sixth token that is not an int makes the whole match fail.
                        if (ExpressionUtils.TryGetInt(tokens[5], out var ms))
                        {
                            ts = new TimeSpan(d, h, m, s, ms);
                            return true;
                        }
                    }
                    else
                    {
                        ts = new TimeSpan(d, h, m, s);
                        return true;
                    }
                }
                else if (tokens.Length == 4
                    && ExpressionUtils.TryGetInt(tokens[1], out var h2)
                    && ExpressionUtils.TryGetInt(tokens[2], out var m2)
                    && ExpressionUtils.TryGetInt(tokens[3], out var s2))
                {
                    // Four tokens mean hours, minutes and seconds only, with days at zero.
                    ts = new TimeSpan(h2, m2, s2);
                    return true;
                }
            }

            ts = default;
            return false;
        }
    }
}
