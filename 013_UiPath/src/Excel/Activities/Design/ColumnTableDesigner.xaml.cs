/*
 * Designer code-behind that only loads its XAML markup when it is constructed.
 */
using System.Activities;
using System.Activities.Presentation.Model;
using System.Windows;
using UiPath.Excel.Activities.API;

namespace UiPath.Excel.Activities.Design
{
    public partial class ColumnTableDesigner
    {
        public ColumnTableDesigner()
        {
            InitializeComponent();
        }
    }
}
