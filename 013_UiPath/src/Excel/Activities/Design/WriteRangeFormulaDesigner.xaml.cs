/*
 * Designer code-behind with no handlers; its constructor only runs InitializeComponent, so the
 * view and its bindings come wholly from the XAML.
 */
using System.Activities;
using System.Activities.Presentation.Converters;
using System.Activities.Presentation.View;
using UiPath.Excel.Activities.Design.Properties;
using System.Windows;
using UiPath.Activities.Presentation;

namespace UiPath.Excel.Activities.Design
{
    /// <summary>
    /// Interaction logic for WriteRangeFormulaDesigner.xaml
    /// </summary>
    public partial class WriteRangeFormulaDesigner
    {
        public WriteRangeFormulaDesigner()
        {
            InitializeComponent();
        }
    }
}
