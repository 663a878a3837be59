/*
 * A resource dictionary for the text box that also exposes the editor view DataTemplate.
 */
using System.Collections;
using System.Windows;

namespace UiPath.Studio.Plugin.Workflow.ExpressionEditor.ExpressionTextBoxEnhancements
{
    internal interface ITextBoxResources : IDictionary
    {
        DataTemplate EditorViewDataTemplate { get; }
    }
}
