/*
 * Read-only data for one nested menu entry: an expression string and its type, plus an icon and a
 * label.
 */
using System;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public interface INestedMenuItemModel
    {
        string Expression { get; }

        Type ExpressionType { get; }

        string Icon { get; }

        string Label { get; }
    }
}
