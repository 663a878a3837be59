// Registered by the workflow domain's host (AppDomainServiceHost); nothing in the sources calls a member.
using UiPath.Studio.Contracts.Application;

namespace UiPath.Studio.Plugin.Workflow.Configuration
{
    /// <summary>The workflow domain's windows as the shell's domain sees them.</summary>
    public class CrossDomainWindowUtils : ICrossDomainWindowUtils
    {
    }
}
