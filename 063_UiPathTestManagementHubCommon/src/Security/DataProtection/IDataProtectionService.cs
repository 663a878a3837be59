namespace UiPath.TestManagementHub.Common.Security.DataProtection;

using System;
using System.Threading.Tasks;

public interface IDataProtectionService
{
    /// <summary>
    /// Protect and Unprotect must be used as a pair; text from the legacy path needs
    /// UnprotectLegacyAsync.
    /// </summary>
    Task<string> ProtectAsync(string plainText);

    Task<string> UnprotectAsync(string protectedString);

    /// <summary>
    /// Deprecated. Should use <see cref="UnprotectAsync"/> instead in the future.
    /// </summary>
    [Obsolete("Deprecated. Should use UnprotectAsync instead in the future.")]
    Task<string> UnprotectLegacyAsync(string purpose, string protectedString, bool useLegacyEncryption);
}
