/*
 * Code-behind for the designer that DesignerMetadata registers for PresentValidationStation; its
 * constructor only loads the XAML-defined layout.
 */
using System.Activities.Presentation;
using System.Windows;
using System.Windows.Controls;
namespace UiPath.IntelligentOCR.Activities.Design.ValidationStation
{
    /// <summary>
    /// Interaction logic for PresentValidationStationDesigner.xaml
    /// </summary>
    public partial class PresentValidationStationDesigner : ActivityDesigner
    {
        public PresentValidationStationDesigner()
        {
            this.InitializeComponent();
        }
    }
}
