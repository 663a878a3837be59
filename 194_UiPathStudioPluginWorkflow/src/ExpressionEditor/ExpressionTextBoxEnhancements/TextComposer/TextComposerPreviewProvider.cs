/*
 * Builds a preview for an expression by converting its raw form into placeholder text with a
 * composer parser and rendering that text twice through ContentElementHelper. The plain Preview
 * string comes from a document built from the placeholder text as is, serialized in preview mode
 * with newlines kept. The RichPreview document is built from a copy of that text in which newline
 * expressions are replaced with spaces.
 */
using System;
using System.Collections.Generic;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.AdvancedExpressionPreview;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TextComposer.Tokenizer;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.TextComposer
{
    public class TextComposerPreviewProvider : ExpressionPreviewProvider
    {
        private readonly TextComposerExpressionParser _parser;
        private readonly IExpressionService _expressionService;

        public TextComposerPreviewProvider(IExpressionService expressionService, CodeAnalysis.IExpressionTokenizer tokenizer)
        {
            _expressionService = expressionService;
            _parser = new TextComposerExpressionParser(tokenizer);
        }

        public override ExpressionPreview GetPreviewFor(UiPathExpression expression, IReadOnlyDictionary<string, Type> context)
        {
            // A null raw expression, or one the parser cannot convert to placeholder text, yields
            // a null preview.
            if (expression.RawExpression != null)
            {
                var rawString = _parser.ToStringWithPlaceholders(expression.RawExpression);
                if (rawString != null)
                {
                    var conversionOptions = new ConversionOptions
                    {
                        ExpressionHandlingMode = ExpressionHandlingMode.AsPreview,
                        NewlineHandlingMode = NewlineHandlingMode.Newline
                    };
                    var rawStringConcatenated = TextComposerExpressionParser.ReplaceNewlineExpressionWithSpaces(rawString);
                    var previewDoc = ContentElementHelper.GenerateDocumentFromExpressionWithPlaceholders(rawString, _expressionService, context);
                    var richDoc = ContentElementHelper.GenerateDocumentFromExpressionWithPlaceholders(rawStringConcatenated, _expressionService, context);
                    return new RichExpressionPreview
                    {
                        Preview = previewDoc.ContentStart.TextFromPointers(previewDoc.ContentEnd, conversionOptions),
                        RichPreview = richDoc
                    };
                }
            }

            return null;
        }

        public override ExpressionPreview GetPreviewFor(UiPathExpression expression)
        {
            // Without a variable context, both documents are generated with a null context.
            return GetPreviewFor(expression, null);
        }
    }
}
