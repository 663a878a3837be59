/*
 * Loads the axis title designer's XAML layout and then lists the AxisOrientation values, with
 * localized descriptions, in the AxisCb combo box that the layout defines.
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
    public partial class UpdateAxisTitleDesigner
    {
        public UpdateAxisTitleDesigner()
        {
            InitializeComponent();
            LocalizedComboBox.SetDescriptions<AxisOrientation>(AxisCb);
        }
    }
}
