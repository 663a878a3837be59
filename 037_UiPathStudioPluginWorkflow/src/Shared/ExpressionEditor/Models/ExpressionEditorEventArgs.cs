using System;
using System.Windows;

namespace UiPath.Studio.Plugin.Workflow.Shared.ExpressionEditor.Models
{
    /// <summary>
    /// The editor's size and options when it closes, to be stored in the settings.
    /// </summary>
    public class ExpressionEditorEventArgs : EventArgs
    {
        public Size EditorSize { get; set; }

        public ExpressionEditorSettings EditorSettings { get; set; }
    }
}
