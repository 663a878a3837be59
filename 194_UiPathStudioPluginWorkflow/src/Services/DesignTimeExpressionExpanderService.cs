/*
 * Converts between literal file-path prefixes and matching dynamic expressions in text-composer
 * strings, using the shared FilePathReplacements table in both directions. ExpandString parses a
 * composer string into tokens and turns each embedded expression back into its static path text.
 * GenerateDynamicString does the reverse: it turns a plain value that starts with a static path
 * into a composer expression that begins with the dynamic expression. Both use the one parser
 * built from the injected tokenizer, and both return their input unchanged whenever no conversion
 * applies.
 */
using System;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TextComposer.Tokenizer;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling.Business;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    public class DesignTimeExpressionExpanderService : IDesignTimeExpressionExpanderService
    {
        private readonly TextComposerExpressionParser _parser;

        public DesignTimeExpressionExpanderService(IExpressionTokenizer tokenizer)
        {
            _parser = new TextComposerExpressionParser(tokenizer);
        }

        public string ExpandString(string originalExpression)
        {
            if (originalExpression == null)
            {
                return originalExpression;
            }

            try
            {
                var parsedExpression = string.Empty;
                var composerTokens = _parser.Parse(originalExpression);
                foreach (var token in composerTokens)
                {
                    if (token.Type == TextComposerTokenType.Expression)
                    {
                        var expressionTokenWithPlaceholder = ComposerExpressionParserHelper.WrapWithExpressionPlaceholder(token.RawString);
                        var expressionTokenWithReplacedPaths = ReplaceFilePathPlaceholders(expressionTokenWithPlaceholder);
                        // If an expression token contains no known dynamic path, the whole
                        // expansion stops and the original string is returned rather than a partly
                        // expanded one.
                        if (expressionTokenWithReplacedPaths == expressionTokenWithPlaceholder)
                        {
                            return originalExpression;
                        }

                        parsedExpression += expressionTokenWithReplacedPaths;
                    }
                    else if (token.Type == TextComposerTokenType.String)
                    {
                        parsedExpression += token.RawString;
                    }
                }

                // Token types other than Expression and String add nothing, and if nothing at all
                // was collected the input is kept.
                return string.IsNullOrEmpty(parsedExpression) ? originalExpression : parsedExpression;
            }
            catch (Exception ex)
            {
                // do not propagate the error to the UI
                ex.Trace();
            }

            return originalExpression;
        }

        public string GenerateDynamicString(string originalValue)
        {
            if (originalValue == null)
            {
                return originalValue;
            }

            // Entries are tried in table order and the first matching static prefix wins, so a
            // shorter prefix listed before a longer overlapping one takes precedence.
            foreach (var staticToDynamicExpression in StaticStringToDynamicExpression.FilePathReplacements)
            {
                var dynamicReplacedString = TryReplaceDynamicFilePath(originalValue,
                    staticToDynamicExpression.StaticValue,
                    staticToDynamicExpression.DynamicExpression);
                if (dynamicReplacedString != null)
                {
                    return dynamicReplacedString;
                }
            }

            return originalValue;
        }

        private string TryReplaceDynamicFilePath(string currentExpression, string pathToSearchFor, string expressionToReplaceWith)
        {
            if (currentExpression.StartsWith(pathToSearchFor))
            {
                var dynamicExpressionWithPlaceholder = ComposerExpressionParserHelper.WrapWithExpressionPlaceholder(expressionToReplaceWith);
                // For a value made of an entry's static value followed by "/sub/file.txt", the
                // remainder is "/sub/file.txt", and it is appended after the wrapped dynamic
                // expression before conversion to composer text.
                var remainingText = currentExpression.Substring(pathToSearchFor.Length);
                return _parser.ToComposerExpression($"{dynamicExpressionWithPlaceholder}{remainingText}");
            }

            return null;
        }

        private string ReplaceFilePathPlaceholders(string expressionWithPlaceholders)
        {
            foreach (var staticToDynamicExpression in StaticStringToDynamicExpression.FilePathReplacements)
            {
                var dynamicStringWithPlaceholder = ComposerExpressionParserHelper.WrapWithExpressionPlaceholder(staticToDynamicExpression.DynamicExpression);
                // Every occurrence of each wrapped dynamic expression is swapped for its static
                // path, applying all table entries in turn; unwrapped occurrences are left alone.
                expressionWithPlaceholders = expressionWithPlaceholders.Replace(dynamicStringWithPlaceholder, staticToDynamicExpression.StaticValue);
            }

            return expressionWithPlaceholders;
        }
    }
}
