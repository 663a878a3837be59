/*
 * Options for a credentials dialog: only Login can be replaced through this interface, and the
 * other members are read-only.
 */
using UiPath.Studio.Contracts;

namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public interface ICredentialsDialogOptions
    {
        IBasicAuthenticationOptions BasicAuthOptions { get; }
        ILogin Login { get; set; }
        string Status { get; }
    }
}
