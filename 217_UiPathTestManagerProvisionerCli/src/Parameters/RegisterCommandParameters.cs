/*
 * Identity URL, installation token, and master client id and secret, shared by the registration
 * parameter types.
 */
namespace UiPath.TestManager.Provisioner.Cli.Parameters;

public class RegisterCommandParameters : RootCommandParameters
{
    public string IdentityUrl { get; set; }
    public string IdentityInstallationToken { get; set; }
    public string IdentityMasterClientId { get; set; }
    public string IdentityMasterClientSecret { get; set; }
}
