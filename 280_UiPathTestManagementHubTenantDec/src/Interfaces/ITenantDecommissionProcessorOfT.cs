namespace UiPath.TestManagementHub.TenantDecommission.Abstractions.Interfaces
{
    /// <summary>
    /// A decommission step registered under its own processor type, so that one step is resolved
    /// by name.
    /// </summary>
    public interface ITenantDecommissionProcessor<TProcessor> : ITenantDecommissionProcessor
        where TProcessor : ITenantDecommissionProcessor
    {
    }
}
