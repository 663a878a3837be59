namespace UiPath.PackageExplorer.Core.Services.Interfaces
{
    /// <summary>
    /// The feeds the product comes with. Registered by the service registry; no caller in the sources uses a member of it.
    /// </summary>
    public interface IPredefinedFeedsService
    {
    }
}
