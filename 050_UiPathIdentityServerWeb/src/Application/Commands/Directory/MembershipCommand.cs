/*
 * Carries one user id and the group ids for a membership change.
 */
namespace UiPath.IdentityServer.Web.Application.Commands.Directory
{
    public class MembershipCommand
    {
        public string UserId { get; set; }
        public string[] GroupIds { get; set; }
    }
}
