/*
 * Designer code-behind whose constructor only calls InitializeComponent to build the XAML-declared
 * view.
 */
using System.Activities;
using System.Activities.Presentation.Converters;
using System.Activities.Presentation.View;
using UiPath.Excel.Activities.Design.Properties;

namespace UiPath.Excel.Activities.Design
{
    public partial class RefreshPivotTableDesigner
    {
        public RefreshPivotTableDesigner()
        {
            InitializeComponent();
        }
    }
}
