/*
 * Carries a user id and group ids as strings, not Guids.
 */
namespace UiPath.TestManagementHub.Platform.Abstractions.DTOs.Identity
{
    public class IdentityGroupMembershipRequest
    {
        public string UserId { get; set; }

        public string[] GroupIds { get; set; }
    }
}
