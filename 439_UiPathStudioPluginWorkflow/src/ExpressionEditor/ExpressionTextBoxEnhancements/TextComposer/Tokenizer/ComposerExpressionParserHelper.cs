/*
 * Converts between composer tokens and text in which each expression is wrapped as "<[expr]>".
 * ExpressionRegex captures a whole marker, so Regex.Split keeps markers as separate pieces, and
 * ExpressionValueRegex captures its inner text. Neither regex matches a marker whose content
 * contains a brace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TextComposer.Tokenizer
{
    /// <summary>
    /// Containes the helper methods needed by people who consume the TextComposerExpressionParser class
    /// </summary>
    public static class ComposerExpressionParserHelper
    {
        public const string ExpressionTemplate = "<[{0}]>";
        public const string ExpressionRegex = @"(\<\[[^\{\}]*?\]\>)";
        public const string ExpressionValueRegex = @"\<\[([^\{\}]*?)\]\>";

        /// <summary>
        /// Converts back the tokens in the string with place holder format
        /// </summary>
        /// <param name="expressionTokens"></param>
        /// <returns></returns>
        public static string ToStringWithPlaceholders(IEnumerable<TextComposerToken> expressionTokens)
        {
            // A null or empty sequence gives null rather than an empty string.
            if ((expressionTokens == null) || (!expressionTokens.Any()))
                return null;

            var stringBuilder = new StringBuilder();

            foreach (var expressionToken in expressionTokens)
            {
                // Tokens of any other type are dropped from the output.
                if (expressionToken.Type == TextComposerTokenType.SimpleText)
                {
                    stringBuilder.Append(expressionToken.RawString);
                }
                else if (expressionToken.Type == TextComposerTokenType.Expression)
                {
                    stringBuilder.Append(WrapWithExpressionPlaceholder(expressionToken.RawString));
                }
            }
            return stringBuilder.ToString();
        }

        public static string WrapWithExpressionPlaceholder(string value)
        {
            // For example, "name" becomes "<[name]>".
            return string.Format(ExpressionTemplate, value);
        }
    }
}
