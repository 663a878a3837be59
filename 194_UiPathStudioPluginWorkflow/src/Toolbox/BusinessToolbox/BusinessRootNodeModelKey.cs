/*
 * Keys for the two business root node models, Resources and Actions, with implicit values 0 and 1.
 */
namespace UiPath.Studio.Plugin.Workflow.Toolbox.BusinessToolbox
{
    public enum BusinessRootNodeModelKey
    {
        Resources,
        Actions
    }
}
