/*
 * Code-behind for a designer whose layout is defined in markup. The constructor only loads that
 * markup through InitializeComponent, and nothing else is set up here.
 */
using System.Activities.Statements;
using System.Activities.Presentation.Metadata;
using UiPath.Excel.Activities.Business;
using UiPath.Shared.Activities.Design.Business;
using UiPath.Excel.Activities.Design.Services;
using UiPath.Excel.Activities.Design.Common;
using UiPath.Excel.Activities.Design.Properties;

namespace UiPath.Excel.Activities.Design.Business
{
    public partial class ExcelForEachRowDesigner
    {
        public ExcelForEachRowDesigner()
        {
            this.InitializeComponent();
        }
    }
}
