/*
 * Contract for a designer behavior that can be switched on or off.
 */
namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling
{
    public interface IActivityOutputsOnChangeBehavior
    {
        void EnableBehavior(bool enable);
    }
}
