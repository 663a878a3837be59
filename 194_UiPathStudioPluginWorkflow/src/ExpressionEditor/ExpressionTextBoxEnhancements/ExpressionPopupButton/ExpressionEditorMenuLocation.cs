/*
 * Names the three places an expression editor menu can come from: the property editor, the text
 * composer or the condition builder.
 */
using System.Windows;
using UiPath.Studio.Contracts.MVVM;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements.ExpressionPopupButton
{
    public enum ExpressionEditorMenuLocation
    {
        PropertyEditor,
        TextComposer,
        ConditionBuilder
    }
}
