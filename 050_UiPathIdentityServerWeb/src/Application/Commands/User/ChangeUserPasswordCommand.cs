/*
 * Carries the current password and its replacement for a password change.
 */
namespace UiPath.IdentityServer.Web.Application.Commands.User
{
    public class ChangeUserPasswordCommand
    {
        public string OldPassword { get; set; }

        public string NewPassword { get; set; }
    }
}
