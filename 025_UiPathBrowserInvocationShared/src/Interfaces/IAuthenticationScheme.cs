/*
 * Contract for a token scheme: its listener authentication mode, where the user identity comes
 * from, and how tokens are packed and unpacked.
 */
using System.Net;

namespace UiPath.BrowserInvocation.Shared.Interfaces
{
    public interface IAuthenticationScheme
    {
        AuthenticationSchemes Scheme { get; }

        Cookie PackToken(string currentUser, string token);

        string UnpackToken(Cookie cookie);

        IUserIdentity GetIdentity();

        string Unpack(string value);

        string Pack(string currentUser, string token);
    }
}
