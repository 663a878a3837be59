/*
 * Abstract base for chart modification child activities that belong under UpdateChartX and report
 * the parent-constraint message when placed elsewhere.
 */
using System.ComponentModel;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Business.ChartModifications
{
    [Browsable(false)]
    public abstract class BaseChartModification : BaseChildActivityWithDescriptor<UpdateChartX, UpdateChartXDescriptor>
    {
        protected override string ActivityInScopeValidationMessage => Resources.ParentConstraintExceptionMessage;
    }
}
