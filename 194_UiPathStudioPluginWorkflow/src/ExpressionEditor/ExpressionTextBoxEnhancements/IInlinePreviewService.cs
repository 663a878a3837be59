/*
 * Builds WPF document Inline elements for expression previews: one for a rich preview, one for a
 * regular preview together with its raw text, and plain italic, run and span inlines from a
 * string.
 */
using System.Windows;
using System.Windows.Documents;
using UiPath.Activities.Contracts.CodeAnalysis;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.LocalizationResources;
using Cursors = System.Windows.Input.Cursors;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements
{
    public interface IInlinePreviewService
    {
        Inline GetInlineForRichExpressionPreview(RichExpressionPreview richExpression);

        Inline GetInlineForExpressionPreview(ExpressionPreview regularExpression, string rawExpression);

        Inline GetItalic(string value);

        Inline GetRun(string value);

        Inline GetSpan(string value);
    }
}
