/*
 * Code-behind for an activity designer whose constructor only loads the XAML-defined layout.
 */
using System.Activities.Presentation;

namespace UiPath.Presentations.Activities.Design
{
    public partial class GetSensitivityLabelDesigner : ActivityDesigner
    {
        public GetSensitivityLabelDesigner()
        {
            InitializeComponent();
        }
    }
}
