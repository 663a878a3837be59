/*
 * Designer code-behind whose only work is loading its XAML markup when constructed; it keeps no
 * state.
 */
using System.Activities;
using System.Activities.Presentation.Model;
using System.Windows;
using UiPath.Excel.Activities.API;

namespace UiPath.Excel.Activities.Design
{
    public partial class AutoFillRangeDesigner
    {
        public AutoFillRangeDesigner()
        {
            InitializeComponent();
        }
    }
}
