using System.Threading.Tasks;

namespace UiPath.Licensing.Library.Extended;

/// <summary>
/// Providers are built asynchronously, one per TenantConfig.
/// </summary>
public interface ILicenseProviderFactory
{
    /// <summary>
    /// Create a new instance of the ILicenseProvider interface.
    /// </summary>
    Task<ILicenseProvider> CreateAsync(TenantConfig config);
}
