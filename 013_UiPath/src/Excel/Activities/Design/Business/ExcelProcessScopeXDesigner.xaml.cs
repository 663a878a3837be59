/*
 * Code-behind for the Excel process scope designer, excluded from coverage; the constructor only
 * loads its XAML-defined view.
 */
using System.Diagnostics.CodeAnalysis;
using System.Activities.Presentation;
using UiPath.Shared.Activities.Design;

namespace UiPath.Excel.Activities.Design.Business
{
    [ExcludeFromCodeCoverage]
    public partial class ExcelProcessScopeXDesigner : ActivityDesigner
    {
        public ExcelProcessScopeXDesigner()
        {
            InitializeComponent();
        }
    }
}
