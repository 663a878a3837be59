using System.Threading.Tasks;

namespace UiPath.Licensing.Library.Extended;

/// <summary>
/// Abstracts where raw license bytes live so the provider does not depend on a concrete store.
/// </summary>
public interface ILicensePersistService
{
    /// <summary>
    /// Load raw license data from persistence
    /// </summary>
    /// <returns>Raw license data</returns>
    Task<byte[]> LoadLicenseDataAsync();

    /// <summary>
    /// Save raw data to license persistence.
    /// Under Windows, if the type is LicenseStorageType.Machine, admin permissions are needed.
    /// </summary>
    /// <param name="rawData">Raw serialized data</param>
    /// <param name="type">Type of persistence</param>
    Task SaveLicenseDataAsync(byte[] rawData, LicenseStorageType type);
}
