/*
 * Builds a formatted preview of a condition or arithmetic expression, as both a WPF FlowDocument
 * and a plain-text string. GetPreviewFor first splits the raw text into condition nodes and
 * renders each one as a paragraph holding its left operand, an italic operator, an optional right
 * operand and a trailing logical operator. If that step throws, the whole text is tried again as
 * an arithmetic expression. Each operand is previewed by arithmetic tokenization first, then by
 * the other registered preview providers, then as its raw text. All inline elements come from the
 * inline preview service.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Documents;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.CodeAnalysis.Contracts;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.AdvancedExpressionPreview;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Utilities;
using LocalizationStrings = UiPath.Studio.Plugin.Workflow.LocalizationResources.strings;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements
{
    public class BinaryExpressionBuilderPreviewProvider : ExpressionPreviewProvider
    {
        /// <summary>
        /// Padding placed on both sides of operator labels, so they stand apart from the operands.
        /// </summary>
        private const string Spaces = "  ";

        private readonly IExpressionService _expressionService;
        private readonly IConditionTokenizer _conditionTokenizer;
        private readonly IArithmeticTokenizer _arithmeticTokenizer;
        private readonly IInlinePreviewService _inlinePreview;

        /// <summary>
        /// Leaving this instance out means operand previews never re-enter this provider while it
        /// is building a preview.
        /// </summary>
        private IEnumerable<ExpressionPreviewProvider> GetPreviewProviders() =>
            _expressionService.GetExpressionPreviewProviders().Where(pr => pr != this);

        public BinaryExpressionBuilderPreviewProvider(IExpressionService expressionService,
            IConditionTokenizer conditionTokenizer,
            IArithmeticTokenizer arithmeticTokenizer,
            IInlinePreviewService inlinePreviewService)
        {
            _expressionService = expressionService;
            _conditionTokenizer = conditionTokenizer;
            _arithmeticTokenizer = arithmeticTokenizer;
            _inlinePreview = inlinePreviewService;
        }

        /// <summary>
        /// Context may be null, because the single-argument overload passes null.
        /// </summary>
        public override ExpressionPreview GetPreviewFor(UiPathExpression expression, IReadOnlyDictionary<string, Type> context)
        {
            FlowDocument richPreview = null;
            try
            {
                richPreview = new FlowDocument();
                var tokenizedConditions = _conditionTokenizer.Parse(expression.RawExpression);
                // A single node with no right operand is not a binary condition, so no preview is
                // produced. This return sits inside the try, so the arithmetic fallback is not
                // attempted here.
                if (tokenizedConditions.Count == 1 && tokenizedConditions[0].Right == null)
                {
                    return null;
                }

                for (int i = 0; i < tokenizedConditions.Count; i++)
                {
                    var paragraph = ProcessConditionNode(tokenizedConditions[i], expression.ExpressionType, context);
                    // The joining operator goes at the end of every paragraph except the last. For
                    // example, three nodes joined by And give paragraphs 0 and 1 a padded And
                    // label, and paragraph 2 none.
                    AddLogicalOperatorIfNeeded(i, tokenizedConditions.Count, tokenizedConditions.Operator, paragraph);

                    richPreview.Blocks.Add(paragraph);
                }
            }
            catch (Exception e)
            {
                // Any failure in tokenizing or rendering throws away the partly built document.
                // The arithmetic attempt replaces it and may itself yield null.
                Trace.TraceInformation(e.ToString());

                richPreview = TryParseArithmeticExpression(expression, context);
            }

            if (richPreview == null)
            {
                return null;
            }

            // The plain-text Preview is taken from the finished document's content, with line
            // breaks kept, so it matches the rich version.
            var options = new ConversionOptions
            {
                ExpressionHandlingMode = ExpressionHandlingMode.AsPreview,
                NewlineHandlingMode = NewlineHandlingMode.Newline
            };

            return new RichExpressionPreview
            {
                Preview = ContentElementHelper.TextFromPointers(richPreview.ContentStart, richPreview.ContentEnd, options),
                RichPreview = richPreview
            };
        }

        public override ExpressionPreview GetPreviewFor(UiPathExpression expression)
        {
            return GetPreviewFor(expression, null);
        }

        /// <summary>
        /// Returns a one-paragraph document, or null when the text has no arithmetic form or
        /// parsing throws.
        /// </summary>
        private FlowDocument TryParseArithmeticExpression(UiPathExpression expression, IReadOnlyDictionary<string, Type> context)
        {
            try
            {
                var inlines = GetArithmeticPreview(expression.RawExpression, expression.ExpressionType, context);
                // The list is empty when the arithmetic parse is invalid or has at most one token.
                // In that case nothing is built and null is returned.
                if (inlines.Any())
                {
                    var paragraph = new Paragraph();
                    paragraph.Inlines.AddRange(inlines);

                    var richPreview = new FlowDocument();
                    richPreview.Blocks.Add(paragraph);
                    return richPreview;
                }
            }
            catch (Exception e)
            {
                Trace.TraceInformation(e.ToString());
            }

            return null;
        }

        private void AddLogicalOperatorIfNeeded(int currentPosition, int totalItems, LogicalOperator? op, Paragraph paragraph)
        {
            // No label follows the last item, nor any item when the tokenizer reported no logical
            // operator.
            if (currentPosition < totalItems - 1 && op != null)
            {
                var operatorText = op == LogicalOperator.And ? LocalizationStrings.ConditionBuilderPreviewAnd : LocalizationStrings.ConditionBuilderPreviewOr;

                paragraph.Inlines.Add(_inlinePreview.GetRun(Spaces + operatorText + Spaces));
            }
        }

        private Paragraph ProcessConditionNode(ConditionNode token, string expressionType, IReadOnlyDictionary<string, Type> context)
        {
            var paragraph = CreateParagraph();
            paragraph.Inlines.AddRange(GetPreview(token.Left, expressionType, context));

            // The operator label is the enum member's localized description, wrapped in italics.
            paragraph.Inlines.Add(_inlinePreview.GetItalic(Spaces + token.Operator.LocalizedDescriptionAttribute() + Spaces));

            // Operators that take no right operand end after the operator label.
            if (TokenizedExpressionHelper.RightOperandIsRequired(token.Operator))
            {
                paragraph.Inlines.AddRange(GetPreview(token.Right, expressionType, context));
            }

            return paragraph;
        }

        private List<Inline> GetPreview(string value, string expressionType, IReadOnlyDictionary<string, Type> context)
        {
            // If this returns an empty list, the same list is reused to hold the single fallback
            // inline built below.
            var arithmeticPreview = GetArithmeticPreview(value, expressionType, context);

            if (arithmeticPreview.Any())
            {
                return arithmeticPreview;
            }

            // No expression type is passed here, unlike in FindExpressionPreview, which passes the
            // caller's type.
            var tokenizedExpression = _expressionService.GetTokenizedExpression(value, context, null);
            // The first preview from the other providers is used; with none, the operand's raw
            // text becomes a simple preview.
            var previewContent = GetPreviewProviders()
                                 .GetPreviewsFor(tokenizedExpression, context)
                                 .FirstOrDefault() ??
                                  new SimpleExpressionTextView.SimpleExpressionPreview
                                  {
                                      Preview = tokenizedExpression.RawExpression
                                  };

            if (previewContent is RichExpressionPreview richExpressionPreview)
            {
                arithmeticPreview.Add(_inlinePreview.GetInlineForRichExpressionPreview(richExpressionPreview));
            }
            else
            {
                arithmeticPreview.Add(_inlinePreview.GetInlineForExpressionPreview(previewContent, value));
            }

            return arithmeticPreview;
        }

        private List<Inline> GetArithmeticPreview(string value, string expressionType, IReadOnlyDictionary<string, Type> context)
        {
            var previews= new List<Inline>();
            var parseResult = _arithmeticTokenizer.ParseForPreview(value);

            // For example, a lone variable "x" gives one token, so the list stays empty and
            // GetPreview moves on to the provider path.
            if (!parseResult.IsValid || parseResult.Tokens.Count() <= 1)
            {
                return previews;
            }

            foreach (var token in parseResult.Tokens)
            {
                Inline inline;
                // Only variable tokens are resolved through the other providers. Operators,
                // literals and other tokens are shown as plain spans of their text.
                if (token.Type == ArithmeticTokenType.ExpressionVariable)
                {
                    var expressionPreview = FindExpressionPreview(token.Value, expressionType, context)
                                            ?? new SimpleExpressionTextView.SimpleExpressionPreview
                                            {
                                                Preview = token.Value
                                            };
                    // The whole expression text, not the token, is passed along with the preview.
                    inline = GetInlineForExpressionPreview(expressionPreview, value);
                }
                else
                {
                    inline = _inlinePreview.GetSpan(token.Value);
                }
                
                previews.Add(inline);
            }

            return previews;
        }

        private ExpressionPreview FindExpressionPreview(string value, string expressionType, IReadOnlyDictionary<string, Type> context)
        {
            // Tokenizes the variable text with the caller's expression type and returns the first
            // preview the other providers give, or null.
            var tokenizedExpression = _expressionService.GetTokenizedExpression(value, context, expressionType);
            return GetPreviewProviders().GetPreviewsFor(tokenizedExpression, context).FirstOrDefault();
        }

        private Inline GetInlineForExpressionPreview(ExpressionPreview expressionPreview, string value)
        {
            // Rich previews keep their formatted content; any other preview is turned into an
            // inline from its plain form and the source text.
            if (!(expressionPreview is RichExpressionPreview richExpressionPreview))
            {
                return _inlinePreview.GetInlineForExpressionPreview(expressionPreview, value);
            }

            return _inlinePreview.GetInlineForRichExpressionPreview(richExpressionPreview);
        }

        /// <summary>
        /// Each condition paragraph gets a small left and top margin of 1 and 3, so stacked
        /// conditions are spaced apart.
        /// </summary>
        private static Paragraph CreateParagraph()
        {
            return new Paragraph
            {
                Margin = new System.Windows.Thickness(1, 3, 0, 0)
            };
        }
    }
}
