/*
 * Authorization requirement listing, by id, the groups a user must all belong to.
 */
using Microsoft.AspNetCore.Authorization;
using System;

namespace UiPath.IdentityServer.Web.Application.Authorization
{
    public class GroupMembershipRequirement : IAuthorizationRequirement
    {
        public Guid[] RequiredGroups { get; set; }
    }
}
