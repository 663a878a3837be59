/*
 * Exposes a user's email and user name as read-only properties.
 */
namespace UiPath.Studio.Plugin.Git.Interfaces.UI
{
    public interface IUserData
    {
        string Email { get; }

        string UserName { get; }
    }
}
