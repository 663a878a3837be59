/*
 * Code-behind for the ClickTrigger activity designer; its constructor only builds the XAML-defined
 * layout by calling InitializeComponent.
 */
using System.Activities.Presentation.Model;
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Core.Activities.Design
{
    /// <summary>
    /// Interaction logic for ClickTriggerDesigner.xaml
    /// </summary>
    public partial class ClickTriggerDesigner : System.Activities.Presentation.ActivityDesigner
    {
        public ClickTriggerDesigner()
            : base()
        {
            InitializeComponent();
        }
    }
}
