/*
 * Code-behind for the For Each Row designer; it only loads its XAML.
 */
using System.Activities.Presentation;
using System.Windows;

namespace UiPath.Excel.Activities.Design.Business
{
    /// <summary>
    ///     Interaction logic for ExcelForEachRowXDesigner.xaml
    /// </summary>
    public partial class ExcelForEachRowXDesigner : ActivityDesigner
    {
        public ExcelForEachRowXDesigner()
        {
            InitializeComponent();
        }
    }
}
