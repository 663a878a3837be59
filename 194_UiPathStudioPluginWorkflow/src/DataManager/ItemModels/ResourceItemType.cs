/*
 * Classifies a data-manager resource item as Excel or any other kind.
 */
namespace UiPath.Studio.Plugin.Workflow.DataManager.ItemModels
{
    public enum ResourceItemType
    {
        Excel = 0,
        Other,
    }
}
