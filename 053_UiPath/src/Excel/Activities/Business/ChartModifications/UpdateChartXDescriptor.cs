/*
 * Collects the chart modifications that the activities queue, in the order they were added.
 */
namespace UiPath.Excel.Activities.Business.ChartModifications;

public class UpdateChartXDescriptor
{
    public List<IChartModificationModel> ChartModifications { get; } = new();
}
