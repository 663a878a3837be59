/*
 * Decrypts values produced by ASP.NET Core data protection, creating a protector for the caller's
 * purpose string, which must match the purpose used when the value was protected.
 */
using System;
using Microsoft.AspNetCore.DataProtection;

namespace UiPath.TestManagementHub.Common.Security.DataProtection;

[Obsolete("Deprecated")]
public class LegacyDataProtector(IDataProtectionProvider dataProtectionProvider) : ILegacyDataProtector
{
    private readonly IDataProtectionProvider _dataProtectionProvider = dataProtectionProvider ?? throw new ArgumentNullException(nameof(dataProtectionProvider));

    public string UnprotectPassword(string purpose, string protectedPassword)
    {
        // Null or empty input returns an empty string without touching the provider.
        if (string.IsNullOrEmpty(protectedPassword))
        {
            return string.Empty;
        }

        var protector = _dataProtectionProvider.CreateProtector(purpose);
        return protector.Unprotect(protectedPassword);
    }
}
