/*
 * Hosts the text editor dialog for an activity, handing the dialog base the activity's model item
 * and editing context before the XAML content is built.
 */
using System.Activities.Presentation;
using System.Activities.Presentation.Model;

namespace UiPath.Core.Activities.Design
{
    /// <summary>
    /// An advanced text editor dialog.
    /// </summary>
    public partial class TextEditorDialog : WorkflowElementDialog
    {
        public TextEditorDialog(ModelItem ownerActivity)
        {
            this.ModelItem = ownerActivity;
            this.Context = ownerActivity.GetEditingContext();
            InitializeComponent();
        }
    }
}
