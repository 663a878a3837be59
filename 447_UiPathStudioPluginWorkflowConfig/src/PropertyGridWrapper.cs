// Registered by the workflow domain's host (AppDomainServiceHost); nothing in the sources calls a member.
namespace UiPath.Studio.Plugin.Workflow.Configuration
{
    /// <summary>A designer's property grid (one per designer).</summary>
    public class PropertyGridWrapper
    {
    }
}
