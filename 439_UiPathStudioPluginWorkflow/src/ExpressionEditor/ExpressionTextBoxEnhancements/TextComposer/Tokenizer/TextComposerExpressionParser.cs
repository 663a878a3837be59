/*
 * Translates between a string.Format expression and text with "<[expr]>" markers. Parse splits the
 * unescaped format string at {n} placeholders and turns each one into an expression token taken
 * from argument n. ToComposerExpression reverses this: it numbers the markers in order, escapes
 * literal braces and builds the call. SplitByExpressionPlaceholderValue splits marker text into
 * tokens that carry source offsets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TextComposer.Tokenizer
{
    public class TextComposerExpressionParser
    {
        /// <summary>
        /// Matches {n} only when it is preceded and followed by an even run of braces. "{{2}}" is
        /// an escaped literal and is not matched, while the inner {0} of "{{{0}}}" is. The
        /// capturing group keeps placeholders in the Regex.Split output.
        /// </summary>
        private const string PlaceholderRegex = @"(?<=(?:(?:^|[^\{])(?:\{\{)*))(\{\d+\})(?=(?:(?:\}\})*(?:$|[^\}])))"; // excludes {{2}}

        /// <summary>
        /// Anchored at both ends, so only a piece that is exactly "{digits}" counts.
        /// </summary>
        private const string PlaceholderIndexRegex = @"^\{(\d+)\}$";

        private const string ExpressionPlaceHolderStartToken = "<[";
        private const string ExpressionPlaceHolderEndToken = "]>";

        private const string TextComposerMethod1 = "string.Format";
        private const string TextComposerMethod2 = "String.Format";

        public IExpressionTokenizer Tokenizer { get; }

        public TextComposerExpressionParser(IExpressionTokenizer tokenizer)
        {
            Tokenizer = tokenizer;
        }

        public IEnumerable<TextComposerToken> Parse(string textComposerExpression)
        {
            // The tokenizer returns the method name first, then the arguments in order, with the
            // format string second.
            var tokensAndArguments = Tokenizer.GetMethodNameAndArgumentsList(textComposerExpression).ToArray();

            // Any other method name, or a call with no arguments, yields no tokens, so
            // ToStringWithPlaceholders then returns null.
            if (tokensAndArguments.Length <= 1 || (tokensAndArguments[0] != TextComposerMethod1 && tokensAndArguments[0] != TextComposerMethod2))
                yield break;

            // Turns the format literal into its text so that placeholders and doubled braces can
            // be found.
            tokensAndArguments[1] = Tokenizer.UnescapeStringLiteral(tokensAndArguments[1]);

            var splitByPlaceholders = Regex.Split(tokensAndArguments[1], PlaceholderRegex);

            foreach (var token in splitByPlaceholders)
            {
                if (!string.IsNullOrEmpty(token))
                {
                    var placeholderIndex = PlaceholderIndex(token);
                    if (placeholderIndex < 0)
                    {
                        // Doubled braces are collapsed, so "{{a}}" becomes "{a}".
                        yield return new TextComposerToken(TextComposerTokenType.SimpleText, UnescapeSimpleTextToken(token));
                    }
                    else
                    {
                        // Placeholder {n} maps to tokensAndArguments[2 + n], so {0} is the first
                        // argument after the format string; an index with no argument stays as the
                        // text "{n}".
                        if (tokensAndArguments.Length > 2 + placeholderIndex)
                            yield return new TextComposerToken(TextComposerTokenType.Expression, tokensAndArguments[2 + placeholderIndex]);
                        else
                            yield return new TextComposerToken(TextComposerTokenType.SimpleText, ToPlaceholderWithIndex(placeholderIndex));
                    }
                }
            }
        }

        /// <summary>
        /// Static, and it doesn't use the tokenizer: each non-empty piece becomes a text or
        /// expression token with offsets into the input.
        /// </summary>
        public static IEnumerable<TextComposerToken> SplitByExpressionPlaceholderValue(string textWithExpressionPlaceholders)
        {
            var currentPositionInOriginalString = 0;

            var splitByExpressionPlaceholders = Regex.Split(textWithExpressionPlaceholders, $@"{ComposerExpressionParserHelper.ExpressionRegex}");

            foreach (var token in splitByExpressionPlaceholders)
            {
                if ((!String.IsNullOrEmpty(token)))
                {
                    var startOffset = currentPositionInOriginalString;
                    // The end offset is the index of the piece's last character: "ab<[x]>" gives
                    // text at 0 to 1 and an expression at 2 to 6.
                    var endOffset = startOffset + token.Length - 1;

                    var match = Regex.Match(token, ComposerExpressionParserHelper.ExpressionValueRegex);
                    if (match.Groups.Count < 2)
                        yield return new TextComposerToken(TextComposerTokenType.SimpleText, token, startOffset, endOffset);
                    else
                        yield return new TextComposerToken(TextComposerTokenType.Expression, match.Groups[1].Value, startOffset, endOffset);

                    currentPositionInOriginalString += token.Length;
                }
            }
        }

        /// <summary>
        /// Set forceOutputAsExpression to build a string.Format call even when the text has no
        /// markers.
        /// </summary>
        public string ToComposerExpression(string stringWithPlaceholders, bool forceOutputAsExpression = false)
        {
            // in the case of empty string or null return null
            // as a new Literal(string.Empty) is not an expression
            if (string.IsNullOrEmpty(stringWithPlaceholders))
                return null;

            var textPart = string.Empty;
            var parameterParts = new List<string>();

            var splitByExpressionPlaceholders = Regex.Split(stringWithPlaceholders, $@"{ComposerExpressionParserHelper.ExpressionRegex}");

            foreach (var changeToken in splitByExpressionPlaceholders)
            {
                var match = Regex.Match(changeToken, ComposerExpressionParserHelper.ExpressionValueRegex);

                if (match.Groups.Count < 2)
                {
                    // Escape here, as changeTokens may contain forbidden placeholder sequences
                    textPart += EscapeSimpleTextToken(changeToken);
                }
                else
                {
                    // Markers are numbered in the order they appear, so "A<[x]>B<[y]>" becomes
                    // "A{0}B{1}" with arguments x and y.
                    textPart += ToPlaceholderWithIndex(parameterParts.Count);
                    parameterParts.Add(match.Groups[1].Value);
                }
            }

            // Text without markers is returned as it came, without brace escaping.
            if ((parameterParts.Count == 0) && (!forceOutputAsExpression))
                return stringWithPlaceholders;

            var expressionPart = parameterParts.Any() ? ", " + string.Join(", ", parameterParts) : string.Empty;

            // For example, "Hi <[name]>!" becomes string.Format with the escaped literal "Hi {0}!"
            // and the argument name.
            return "string.Format(" + Tokenizer.EscapeStringLiteral(textPart) + expressionPart + ")";
        }

        public string ToStringWithPlaceholders(string textComposerExpression)
        {
            return ComposerExpressionParserHelper.ToStringWithPlaceholders(Parse(textComposerExpression));
        }

        private static string ToPlaceholderWithIndex(int value)
        {
            // For example, 2 becomes "{2}".
            return $"{{{value}}}";
        }

        private static string EscapeSimpleTextToken(string text)
        {
            // Doubling braces keeps literal text such as "{a}" from being read as a placeholder
            // later.
            return text.Replace("{", "{{").Replace("}", "}}");
        }

        private static string UnescapeSimpleTextToken(string text)
        {
            return text.Replace("{{", "{").Replace("}}", "}");
        }

        private static int PlaceholderIndex(string text)
        {
            var match = Regex.Match(text, PlaceholderIndexRegex);
            // A failed match has fewer than two groups, so the text isn't a placeholder.
            if (match.Groups.Count != 2)
                return -1;

            int value;
            if (int.TryParse(match.Groups[1].Value, out value))
                return value;

            return -1;
        }

        public static string ReplaceNewlineExpressionWithSpaces(string expressionWithPlaceholders)
        {
            var expressionNewlineWithPlaceholders = ComposerExpressionParserHelper.WrapWithExpressionPlaceholder("Environment.NewLine");
            // Each "<[Environment.NewLine]>" marker becomes a single space; other markers are left
            // as they are.
            return expressionWithPlaceholders.Replace(expressionNewlineWithPlaceholders, " ");
        }

        // Replaces the expression placeholders with an empty string
        public static string RemoveExpressionPlaceholders(string value)
        {
            // A null input gives null; every "<[" and "]>" is removed and the inner text stays, so
            // "Hi <[name]>" becomes "Hi name".
            return value
                ?.Replace(ExpressionPlaceHolderStartToken, string.Empty)
                .Replace(ExpressionPlaceHolderEndToken, string.Empty);
        }
    }
}
