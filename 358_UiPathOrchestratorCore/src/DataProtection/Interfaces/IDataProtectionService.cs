using System.Threading.Tasks;

namespace UiPath.Orchestrator.Core.DataProtection.Interfaces
{
    /// <summary>
    /// Protect and unprotect strings or sensitive settings
    /// </summary>
    public interface IDataProtectionService
    {
        /// <summary>
        /// Protects a string
        /// </summary>
        Task<string> ProtectAsync(string plainText, int? tenantId = null);

        /// <summary>
        /// Protects a sensitive setting
        /// </summary>
        Task<string> ProtectSensitiveSettingAsync(string plainText, int? tenantId = null);

        /// <summary>
        /// Unprotects a string
        /// </summary>
        Task<string> UnprotectAsync(string protectedString, int? tenantId = null);

        /// <summary>
        /// Unprotects a sensitive setting
        /// </summary>
        Task<string> UnprotectSensitiveSettingAsync(string settingName, string settingValue, int? tenantId = null);

        /// <summary>
        /// Generates a HmacSha256 for given data
        /// </summary>
        Task<byte[]> GenerateHmacSha256Async(byte[] data, int? tenantId = null);

        /// <summary>
        /// Prepares the per-tenant state the other methods use when given a tenantId; a null
        /// tenantId elsewhere leaves the choice of key scope to the implementation.
        /// </summary>
        Task InitializeTenantAsync(int tenantId);
    }
}
