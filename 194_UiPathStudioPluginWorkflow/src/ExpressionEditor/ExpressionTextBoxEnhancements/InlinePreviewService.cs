/*
 * Builds WPF Inline elements that show expression previews inside flowing text. A rich preview is
 * flattened to raw text and wrapped in a Span coloured with the theme's toolbar hover brushes.
 * IExpressionService then helps fill in its placeholders. A regular preview becomes an
 * AdvancedVisualToken bound to a VisualTokenViewModel and hosted in an InlineUIContainer. The
 * plain text helpers and the container share a centred baseline alignment.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using ActiproSoftware.Windows.Themes;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.AdvancedExpressionPreview;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements
{
    internal class InlinePreviewService : IInlinePreviewService
    {
        private readonly IExpressionService _expressionService;
        const BaselineAlignment Alignment = BaselineAlignment.Center;

        public InlinePreviewService(IExpressionService expressionService)
        {
            _expressionService = expressionService;
        }

        public Inline GetInlineForRichExpressionPreview(RichExpressionPreview richExpression)
        {
            var rawExpression = GetRawExpression(richExpression);
            var run = new Run(rawExpression);
            var span = new Span(run);

            // TryFindResource returns null for a missing key, and the as cast gives null for a
            // resource that is not a Brush. In both cases the property is set to null.
            span.Background = Application.Current.TryFindResource(AssetResourceKeys.ToolBarButtonBackgroundHoverBrushKey) as Brush;
            span.Foreground = Application.Current.TryFindResource(AssetResourceKeys.ToolBarButtonForegroundHoverBrushKey) as Brush;

            ContentElementHelper.GenerateInlineFromExpressionWithPlaceholders(run, _expressionService);

            return span;
        }

        public Inline GetInlineForExpressionPreview(ExpressionPreview? regularExpression, string rawExpression)
        {
            // A null preview still gives a token whose Text and IconBrushUri are null but which
            // keeps the raw expression text.
            var visualToken = new VisualTokenViewModel
            {
                Text = regularExpression?.Preview,
                IconBrushUri = regularExpression?.IconBrushUri,
                UnderlyingRawText = rawExpression,
            };

            var avt = new AdvancedVisualToken() { DataContext = visualToken };
            return new InlineUIContainer(avt) { BaselineAlignment = Alignment };
        }

        public Inline GetItalic(string value) => new Italic(GetRun(value));

        public Inline GetRun(string value) => new Run(value) { BaselineAlignment = Alignment };

        public Inline GetSpan(string value) => new Span(GetRun(value));

        private static string GetRawExpression(RichExpressionPreview richExpression)
        {
            // The options keep expressions as they are and turn newlines into spaces, so the Run
            // gets a single line of text.
            var options = new ConversionOptions()
            {
                ExpressionHandlingMode = ExpressionHandlingMode.AsIs,
                NewlineHandlingMode = NewlineHandlingMode.Space
            };
            var document = richExpression.RichPreview;
            var rawExpression = ContentElementHelper.TextFromPointers(document.ContentStart, document.ContentEnd, options);

            return rawExpression;
        }
    }
}
