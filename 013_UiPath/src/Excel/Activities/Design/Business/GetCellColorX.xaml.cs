/*
 * Code-behind that only loads the designer's XAML and has no logic of its own.
 */
using System.Windows;

namespace UiPath.Excel.Activities.Design.Business
{
    public partial class GetCellColorXDesigner
    {
        public GetCellColorXDesigner()
        {
            InitializeComponent();
        }
    }
}
