/*
 * Section model for value mappings; it only passes the display name to DataManagerSectionModel.
 */
namespace UiPath.Studio.Plugin.Workflow.DataManager.Sections;

public class ValueMappingsSectionModel : DataManagerSectionModel
{
    public ValueMappingsSectionModel(string name) : base(name)
    {
    }
}
