/*
 * Applies the chart modifications collected in its descriptor to one chart. Child
 * BaseChartModification activities fill UpdateChartXDescriptor.ChartModifications, and
 * ExecuteDoWork applies each entry to the chart in list order. Later modifications therefore act
 * on a chart already changed by earlier ones.
 */
using System.Activities;
using System.ComponentModel;
using UiPath.Excel.Activities.Business.ChartModifications;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Business
{
    [ToolboxItemFilter("Modern")]
    [ToolboxItemFilter("Business")]
    public class UpdateChartX : BaseParentActivityWithDescriptor<BaseChartModification, UpdateChartXDescriptor>
    {
        protected override string DoDisplayName => Resources.Do;
        protected override string NoChildActivitiesFoundError => Resources.NoChildActivitiesFound;

        #region Arguments

        /// <summary>
        /// The name of the chart to be updated.
        /// </summary>
        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.UpdateChartX_SourceChart))]
        [RequiredArgument]
        public InArgument<IChartRef> Chart { get; set; }

        #endregion

        public UpdateChartX() : base(false)
        {
        }

        /// <summary>
        /// Intentionally empty: the required Chart argument is not checked here, so an unresolved
        /// chart reaches each modification's Apply.
        /// </summary>
        protected override void ValidateArguments(ActivityContext context)
        {
        }

        protected override void ExecuteDoWork(ActivityContext context, UpdateChartXDescriptor descriptor)
        {
            var chart = Chart.Get(context);
            // Runs synchronously in descriptor order against the same chart instance.
            descriptor.ChartModifications.ForEach(modification => modification.Apply(chart));
        }
    }
}
