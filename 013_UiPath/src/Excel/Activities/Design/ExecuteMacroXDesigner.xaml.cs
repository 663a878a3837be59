/*
 * Code-behind for ExecuteMacroXDesigner; the constructor just calls InitializeComponent to load
 * the designer markup.
 */
using System.Activities.Presentation.Model;
using System.Windows.Controls;
using UiPath.Excel.Activities.Business;
using UiPath.Shared.Activities.Design;

namespace UiPath.Excel.Activities.Design
{
    public partial class ExecuteMacroXDesigner
    {
        public ExecuteMacroXDesigner()
        {
            InitializeComponent();
        }
    }
}
