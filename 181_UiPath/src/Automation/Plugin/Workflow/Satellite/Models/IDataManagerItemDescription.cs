/*
 * Contract for one data-manager entry: its position and display label.
 */
namespace UiPath.Automation.Plugin.Workflow.Satellite.Models
{
    public interface IDataManagerItemDescription
    {
        int Index { get; set; }
        string Label { get; set; }
    }
}
