/*
 * Designer with no code-behind logic; its content comes only from XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace UiPath.Excel.Activities.Design.Business
{
    public partial class ReadCellValueXDesigner
    {
        public ReadCellValueXDesigner()
        {
            InitializeComponent();
        }

    }
}
