/*
 * Marker requirement, carrying no data, that OwnUserHandler evaluates.
 */
using Microsoft.AspNetCore.Authorization;

namespace UiPath.TestManagementHub.WebAPI.Authentication
{
    public class OwnUserRequirement : IAuthorizationRequirement
    {
    }
}
