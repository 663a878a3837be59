/*
 * Adds the test manager URL and client secrets to the registration parameters and validates them.
 * The identity URL, test manager URL and S2S client secret are required, and whitespace-only
 * values count as missing. The OIDC client secret is not checked.
 */
namespace UiPath.TestManager.Provisioner.Cli.Parameters;

public class RegisterIdentityResourcesParameters : RegisterCommandParameters
{
    public string TestManagerUrl { get; set; }
    public string TestManagerS2SClientSecret { get; set; }
    public string TestManagerOidcClientSecret { get; set; }

    public void Validate()
    {
        if (string.IsNullOrWhiteSpace(IdentityUrl))
        {
            throw new ErrorCodeException(ErrorCodes.ARG_ERR_IDENTITY_URL_NOT_FOUND);
        }

        if (string.IsNullOrWhiteSpace(TestManagerUrl))
        {
            throw new ErrorCodeException(ErrorCodes.ARG_ERR_TESTMANAGER_URL_NOT_FOUND);
        }

        if (string.IsNullOrWhiteSpace(TestManagerS2SClientSecret))
        {
            throw new ErrorCodeException(ErrorCodes.ARG_ERR_TESTMANAGER_S2S_CLIENT_SECRET_NOT_FOUND);
        }

        // The master client id and secret are needed only when no installation token is given.
        // When a token is present, both may be empty.
        if (string.IsNullOrWhiteSpace(IdentityInstallationToken))
        {
            if (string.IsNullOrWhiteSpace(IdentityMasterClientId) ||
                string.IsNullOrWhiteSpace(IdentityMasterClientSecret))
            {
                throw new ErrorCodeException(ErrorCodes.ARG_ERR_IDENTITY_MASTER_CLIENT_CREDENTIALS_NOT_FOUND);
            }
        }
    }
}
