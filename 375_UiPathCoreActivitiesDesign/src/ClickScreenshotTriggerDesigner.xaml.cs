/*
 * Code-behind for the ClickScreenshotTrigger activity designer; the constructor only loads the
 * designer's XAML through InitializeComponent.
 */
using System.Activities.Presentation.Model;
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Core.Activities.Design
{
    /// <summary>
    /// Interaction logic for ClickScreenshotTriggerDesigner.xaml
    /// </summary>
    public partial class ClickScreenshotTriggerDesigner : System.Activities.Presentation.ActivityDesigner
    {
        public ClickScreenshotTriggerDesigner()
            : base()
        {
            InitializeComponent();
        }
    }
}
