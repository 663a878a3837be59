using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using Microsoft.Extensions.Logging;

namespace UiPath.TestManagementHub.Platform.Services;

public partial class LicensingService
{
    /// <summary>
    /// True when the license token that the accountant issued for the session names the Test
    /// Manager user license code among its claims. A missing or unreadable token grants nothing.
    /// </summary>
    private bool LicenseTokenContainsTestManager(string licenseToken)
    {
        var handler = new JwtSecurityTokenHandler();
        if (string.IsNullOrWhiteSpace(licenseToken) || !handler.CanReadToken(licenseToken))
        {
            _logger.LogWarning("The license token of the session cannot be read");
            return false;
        }

        return handler.ReadJwtToken(licenseToken).Claims.Any(c => c.Value == TestManagerUserLicenseCode);
    }
}
