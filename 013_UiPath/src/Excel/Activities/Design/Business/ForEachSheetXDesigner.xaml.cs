/*
 * Code-behind for ForEachSheetXDesigner; the constructor only loads its XAML view.
 */
using System.Activities.Presentation;

namespace UiPath.Excel.Activities.Design.Business
{
    public partial class ForEachSheetXDesigner : ActivityDesigner
    {
        public ForEachSheetXDesigner()
        {
            InitializeComponent();
        }
    }
}
