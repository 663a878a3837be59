/*
 * Four separate lists of labels, parents, values and colours, each starting empty; nothing here
 * keeps their lengths in step.
 */
namespace UiPath.TestManagementHub.Heatmap.Abstractions.ResponseModels;

public class PlotlyDto
{
    public IList<string> Labels { get; set; } = new List<string>();

    public IList<string> Parents { get; set; } = new List<string>();

    public IList<double> Values { get; set; } = new List<double>();

    public IList<string> Colors { get; set; } = new List<string>();


}
