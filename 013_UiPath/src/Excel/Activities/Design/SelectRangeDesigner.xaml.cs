/*
 * Designer code-behind whose constructor only builds the XAML view through InitializeComponent.
 */
using System.Activities;
using System.Activities.Presentation.Converters;
using System.Activities.Presentation.View;
using UiPath.Excel.Activities.Design.Properties;

namespace UiPath.Excel.Activities.Design
{
    /// <summary>
    /// Interaction logic for SelectRangeDesigner.xaml
    /// </summary>
    public partial class SelectRangeDesigner
    {
        public SelectRangeDesigner()
        {
            InitializeComponent();
        }
    }
}
