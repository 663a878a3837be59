/*
 * Designer code-behind that only loads its XAML-defined layout through InitializeComponent.
 */
using System.Activities.Presentation.Toolbox;

namespace UiPath.Core.Activities.Design
{
    public partial class WindowContainerDesigner
    {
        public WindowContainerDesigner()
        {
            InitializeComponent();
        }
    }
}
