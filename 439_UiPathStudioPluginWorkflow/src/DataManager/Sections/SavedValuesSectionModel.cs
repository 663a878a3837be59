/*
 * Data manager section model for saved values that adds nothing beyond its base.
 */
namespace UiPath.Studio.Plugin.Workflow.DataManager.Sections;

public class SavedValuesSectionModel : DataManagerSectionModel
{
	public SavedValuesSectionModel(string name)
		: base(name)
	{
	}
}
