/*
 * Code-behind for FillRangeXDesigner; the constructor only loads its XAML view.
 */
using System.Activities.Presentation;

namespace UiPath.Excel.Activities.Design.Business
{
    public partial class FillRangeXDesigner : ActivityDesigner
    {
        public FillRangeXDesigner()
        {
            InitializeComponent();
        }
    }
}
