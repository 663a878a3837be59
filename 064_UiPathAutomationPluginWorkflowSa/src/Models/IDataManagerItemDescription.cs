/*
 * The index and label shared by data manager items and their menu items.
 */
namespace UiPath.Automation.Plugin.Workflow.Satellite.Models;

public interface IDataManagerItemDescription
{
    int Index { get; set; }
    string Label { get; set; }
}
