/*
 * Three newline handling choices: Newline, PlaceholderExpression and Space; with no explicit
 * values, Newline is zero and the default.
 */
using System.Activities.ExpressionParser;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.Windows;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.AdvancedExpressionPreview
{
    public enum NewlineHandlingMode
    {
        Newline,
        PlaceholderExpression,
        Space
    }
}
