/*
 * Robot id, user name and plain-text password, which RobotCredentialsManager protects before
 * storing.
 */
namespace UiPath.Core.Services.CredentialProviders
{
    public class CredentialInputParameters
    {
        public long RobotId { get; set; }
        public string UserName { get; set; }

        public string Password { get; set; }
    }
}
