/*
 * Settable inputs for a credentials dialog: authentication options, a login and a status text.
 */
using UiPath.Studio.Contracts;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public class CredentialsDialogOptions : ICredentialsDialogOptions
    {
        public IBasicAuthenticationOptions BasicAuthOptions { get; set; }

        public ILogin Login { get; set; }

        public string Status { get; set; }
    }
}
