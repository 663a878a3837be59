namespace UiPath.Studio.Plugin.Workflow.Contracts.Services
{
    /// <summary>
    /// Shell side of the package bindings service; the project side makes no calls back.
    /// </summary>
    public interface IPackageBindingsServiceShellEndpoint
    {
    }
}
