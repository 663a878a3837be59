/*
 * Code-behind for a workflow activity designer whose constructor only loads the layout defined in
 * XAML.
 */
using System.Activities.Presentation;

namespace UiPath.Presentations.Activities.Design
{
    public partial class AddSensitivityLabelDesigner : ActivityDesigner
    {
        public AddSensitivityLabelDesigner()
        {
            InitializeComponent();
        }
    }
}
