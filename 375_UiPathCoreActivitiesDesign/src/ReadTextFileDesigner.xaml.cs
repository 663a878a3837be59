/*
 * Designer for the read-text-file activity; it only loads its XAML layout.
 */
using UiPath.Shared.Activities;

namespace UiPath.Core.Activities.Design
{
    public partial class ReadTextFileDesigner : System.Activities.Presentation.ActivityDesigner
    {
        public ReadTextFileDesigner()
        {
            InitializeComponent();
        }
    }
}
