/*
 * Designer with no code-behind logic; its whole content comes from its XAML.
 */
using System.Activities.Presentation.View;
using UiPath.Excel.Activities.Design.Extensions;

namespace UiPath.Excel.Activities.Design.Business
{
    public partial class ReadRangeXDesigner
    {
        public ReadRangeXDesigner()
        {
            InitializeComponent();
        }
    }
}
