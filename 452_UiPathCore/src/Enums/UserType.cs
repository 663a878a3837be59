/*
 * User kinds: User is 0 and the default, Robot is 1.
 */
namespace UiPath.Core.Enums
{
    public enum UserType
    {
        User, Robot
    }
}
