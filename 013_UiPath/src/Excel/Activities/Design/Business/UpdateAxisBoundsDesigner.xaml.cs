/*
 * Loads the designer's XAML layout and then fills the AxisCb combo box with localized descriptions
 * of the AxisOrientation values. The fill must come after InitializeComponent, because that call
 * creates AxisCb.
 */
using System.Windows.Controls;
using System.Windows;
using System.Activities.Presentation.Converters;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using UiPath.Excel.Activities.Design.Common;
using UiPath.Excel.Activities.Business.ChartModifications;

namespace UiPath.Excel.Activities.Design.Business
{
    public partial class UpdateAxisBoundsDesigner
    {
        public UpdateAxisBoundsDesigner()
        {
            InitializeComponent();

            LocalizedComboBox.SetDescriptions<AxisOrientation>(AxisCb);
        }
    }
}
