/*
 * A user creation request has exactly the SCIMUserDTO shape and inherits its constructor defaults.
 */
namespace UiPath.IdentityServer.Directory.SCIM.Commands
{
    public class CreateUserCommandSCIM : SCIMUserDTO
    {
    }
}
