using System;
using ActiproSoftware.Text;
using UiPath.Studio.Plugin.Workflow.AddInFramework;
using WorkflowEventArgs = UiPath.Studio.Plugin.Workflow.Services.Interfaces.WorkflowEventArgs;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Views
{
    /// <summary>
    /// A code editor of a coded workflow file: it loads and saves the file, and hands its view
    /// to the shell as an add-in. Each editor has its own id.
    /// </summary>
    internal interface ICodeEditorWrapper
    {
        string Id { get; }

        /// <summary>The editor control that shows the file.</summary>
        ActiproSoftware.Windows.Controls.SyntaxEditor.SyntaxEditor SyntaxEditor { get; }

        string FilePath { get; set; }

        bool IsReadOnly { get; set; }

        /// <summary>The editor's document, for the commands that apply the language server's edits.</summary>
        ActiproSoftware.Windows.Controls.SyntaxEditor.EditorDocument Document { get; }

        /// <summary>Raised when the document becomes modified, or saved; the editor's id is the workflow id.</summary>
        event EventHandler<WorkflowEventArgs> CodeDocumentChanged;

        UiElementMarshalToken GetCodeEditorView();

        void Load(string filePath, ISyntaxLanguage language);

        void Unload();

        void Save(string filePath);
    }
}
