/*
 * Designer code-behind with no logic of its own; the constructor only builds the layout and
 * bindings declared in the XAML through InitializeComponent.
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
    /// Interaction logic for ReadTableDesigner.xaml
    /// </summary>
    public partial class ReadTableDesigner
    {
        public ReadTableDesigner()
        {
            InitializeComponent();
        }
    }
}
