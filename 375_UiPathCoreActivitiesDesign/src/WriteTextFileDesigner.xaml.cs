/*
 * Designer for the write-text-file activity; its constructor only loads the XAML layout.
 */
using System.Activities.Presentation.PropertyEditing;
using UiPath.Shared.Activities.Design.Controls;
using UiPath.Shared.Activities;

namespace UiPath.Core.Activities.Design
{
    public partial class WriteTextFileDesigner : System.Activities.Presentation.ActivityDesigner
    {
        public WriteTextFileDesigner()
        {
            InitializeComponent();
        }
    }
}
