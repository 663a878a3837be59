/*
 * Gives pages a non-generic base that fixes the generic base's model type to object.
 */
namespace UiPath.Orchestrator.Views;

public abstract class UiPathRazorPageBase : UiPathRazorPageBase<object>
{
    protected UiPathRazorPageBase()
    {
    }
}
