/*
 * Marker requirement, carrying no data, that OtherUserHandler evaluates.
 */
using Microsoft.AspNetCore.Authorization;

namespace UiPath.TestManagementHub.WebAPI.Authentication
{
    public class OtherUserRequirement : IAuthorizationRequirement
    {
    }
}
