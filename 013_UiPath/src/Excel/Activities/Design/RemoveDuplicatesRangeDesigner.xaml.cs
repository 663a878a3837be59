/*
 * Designer code-behind with no handlers; the constructor just runs InitializeComponent, so all
 * layout and bindings come from the XAML.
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
    /// Interaction logic for RemoveDuplicatesRangeDesigner.xaml
    /// </summary>
    public partial class RemoveDuplicatesRangeDesigner
    {
        public RemoveDuplicatesRangeDesigner()
        {
            InitializeComponent();
        }
    }
}
