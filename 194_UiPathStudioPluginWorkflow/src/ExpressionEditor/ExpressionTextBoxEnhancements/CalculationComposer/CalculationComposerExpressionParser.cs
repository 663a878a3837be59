/*
 * Converts between calculation expressions and composer text in which embedded expressions are
 * wrapped in <[ and ]> markers. Parse hands the text to the arithmetic tokenizer. It copies the
 * tokenizer's validity and error messages out and maps each token to a composer token.
 * ToStringWithPlaceholders parses the text and renders the tokens with the shared helper,
 * returning null when the tokenizer rejects the input. ToComposerExpression goes the other way and
 * strips the markers off again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.Contracts;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TextComposer.Tokenizer;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.CalculationComposer
{
    public class CalculationComposerExpressionParser
    {        
        private readonly IArithmeticTokenizer _arithmeticTokenizer;

        public CalculationComposerExpressionParser(IArithmeticTokenizer arithmeticTokenizer)
        {
            _arithmeticTokenizer = arithmeticTokenizer ?? throw new ArgumentNullException(nameof(arithmeticTokenizer));
        }

        public IEnumerable<TextComposerToken> Parse(string textComposerExpression, out bool isValid, out IEnumerable<string> errors)
        {
            ArithmeticConditionTokenizerResult result = _arithmeticTokenizer.Parse(textComposerExpression);
            isValid = result.IsValid;
            errors = result.ErrorMesages;
            // ProcessTokens is an iterator, so tokens are mapped only when the caller enumerates
            // them. The out values, however, are already set when Parse returns.
            return ProcessTokens(result.Tokens);
        }

        public string ToComposerExpression(string stringWithPlaceholders)
        {
            var sb = new StringBuilder();
            // Because the pattern has a capture group, the split keeps the markers as separate
            // elements. For example, a+<[x]> splits into "a+", "<[x]>" and "". Marker content may
            // not contain { or }.
            string[] parts = Regex.Split(stringWithPlaceholders, @"(\<\[[^\{\}]*?\]\>)");
            foreach (string item in parts)
            {
                // A marker element contributes only its inner text, so <[x]> appends x. Every
                // other element is copied through unchanged.
                Match itemMatch = Regex.Match(item, @"\<\[([^\{\}]*?)\]\>");
                if (itemMatch.Groups.Count < 2)
                    sb.Append(item);
                else
                    sb.Append(itemMatch.Groups[1].Value);
            }
            return sb.ToString();
        }

        public string ToStringWithPlaceholders(string textComposerExpression)
        {
            IEnumerable<TextComposerToken> tokens = Parse(textComposerExpression, out bool isValid, out _);
            if (!isValid)
                return null;
            return ComposerExpressionParserHelper.ToStringWithPlaceholders(tokens);
        }
        
        private IEnumerable<TextComposerToken> ProcessTokens(IEnumerable<ArithmeticToken> tokens)
        {
            foreach (ArithmeticToken token in tokens)
            {
                // Only tokens of the open-expression-marker type become Expression tokens; every
                // other token kind is treated as plain text.
                if (token.Type == ArithmeticTokenType.OpenExpressionMarker)
                {
                    yield return new TextComposerToken(TextComposerTokenType.Expression, token.Value);
                }
                else
                {
                    yield return new TextComposerToken(TextComposerTokenType.SimpleText, token.Value);
                }
            }
        }
    }
}
