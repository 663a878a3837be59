// Registered by the workflow domain's host (AppDomainServiceHost); nothing in the sources calls a member.
namespace UiPath.Studio.Plugin.Workflow.Configuration
{
    /// <summary>The errors of a workflow file's XAML that the designer couldn't load (one per load).</summary>
    public interface IDesignerXamlLoadErrorService
    {
    }

    public class XamlLoadErrorService : IDesignerXamlLoadErrorService
    {
    }
}
