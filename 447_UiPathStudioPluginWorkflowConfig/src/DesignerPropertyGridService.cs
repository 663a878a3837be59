// Registered by the workflow domain's host (AppDomainServiceHost); nothing in the sources calls a member.
namespace UiPath.Studio.Plugin.Workflow.Configuration
{
    /// <summary>The info bar over the designers' property grids.</summary>
    public interface IDesignerPropertyGridInfoBarService
    {
    }

    /// <summary>The designers' property grids.</summary>
    public interface IDesignerPropertyGridRepository
    {
    }

    /// <summary>One service for both (the host registers it under both interfaces).</summary>
    public class DesignerPropertyGridService : IDesignerPropertyGridInfoBarService, IDesignerPropertyGridRepository
    {
    }
}
