// Registered by the workflow domain's host (AppDomainServiceHost). The info bar's interface is the
// group's (part 194's Services/Interfaces), which the object browser's designer service calls.
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Configuration
{
    /// <summary>The designers' property grids.</summary>
    public interface IDesignerPropertyGridRepository
    {
    }

    /// <summary>One service for both (the host registers it under both interfaces).</summary>
    public class DesignerPropertyGridService : IDesignerPropertyGridInfoBarService, IDesignerPropertyGridRepository
    {
    }
}
