/*
 * Designer code-behind whose only work is loading its XAML markup when constructed.
 */
using System.Activities;
using System.Activities.Presentation.Model;
using System.Windows;
using UiPath.Excel.Activities.API;

namespace UiPath.Excel.Activities.Design
{
    public partial class CreatePivotTableDesigner
    {
        public CreatePivotTableDesigner()
        {
            InitializeComponent();
        }
    }
}
