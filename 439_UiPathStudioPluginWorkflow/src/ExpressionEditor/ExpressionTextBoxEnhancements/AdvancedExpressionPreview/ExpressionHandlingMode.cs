/*
 * Lists two expression handling modes, AsIs and AsPreview; with no explicit values, AsIs is zero
 * and the default.
 */
using System.Activities.ExpressionParser;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using System.Windows;
using UiPath.Studio.Plugin.Workflow.Shared.Extensions;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.AdvancedExpressionPreview
{
    public enum ExpressionHandlingMode
    {
        AsIs,
        AsPreview
    }
}
