/*
 * Supplies the code editor's margins: each CreateMargins call builds a fresh collection holding
 * only one ErrorsMarginView bound to the requesting view.
 */
using System.Windows;
using ActiproSoftware.Windows.Controls.Rendering;
using ActiproSoftware.Windows.Controls.SyntaxEditor;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Margins;
using ActiproSoftware.Windows.Controls.SyntaxEditor.Margins.Implementation;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Views.Actipro
{
    public class CustomMarginFactory : IEditorViewMarginFactory
    {
        public IEditorViewMarginCollection CreateMargins(IEditorView view)
        {
            var marginCollection = new EditorViewMarginCollection();
            marginCollection.Add(new ErrorsMarginView(view));
            return marginCollection;
        }
    }
}
