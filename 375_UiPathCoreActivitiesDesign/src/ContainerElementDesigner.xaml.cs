/*
 * Code-behind for the ContainerElement activity designer; its constructor only builds the
 * XAML-defined layout by calling InitializeComponent.
 */
using System.Activities.Presentation.Model;
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Core.Activities.Design
{
    /// <summary>
    /// Interaction logic for ContainerElementDesigner.xaml
    /// </summary>
    public partial class ContainerElementDesigner : System.Activities.Presentation.ActivityDesigner
    {
        public ContainerElementDesigner()
            : base()
        {
            InitializeComponent();
        }
    }
}
