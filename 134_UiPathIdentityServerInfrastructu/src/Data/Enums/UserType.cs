/*
 * User kinds with explicit stored numbers 0 to 3.
 */
namespace UiPath.IdentityServer.Infrastructure.Data.Enums
{
public enum UserType
    {
        User = 0,
        Robot = 1,
        DirectoryUser = 2,
        DirectoryGroup = 3
    }
}
