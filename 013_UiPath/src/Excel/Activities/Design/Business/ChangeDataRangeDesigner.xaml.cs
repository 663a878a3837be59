/*
 * Builds the change-data-range designer's XAML view; the constructor only calls
 * InitializeComponent.
 */
using UiPath.Excel.Activities.Business;
using UiPath.Shared.Activities.Design;

namespace UiPath.Excel.Activities.Design.Business
{
    public partial class ChangeDataRangeDesigner
    {
        public ChangeDataRangeDesigner()
        {
            InitializeComponent();
        }
    }
}
