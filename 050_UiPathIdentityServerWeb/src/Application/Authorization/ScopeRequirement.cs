/*
 * Authorization requirement holding a set of scope names. PartitionAuthorizationHandler accepts
 * any one of them.
 */
using Microsoft.AspNetCore.Authorization;
using System.Collections.Generic;

namespace UiPath.IdentityServer.Web.Application.Authorization
{
    public class ScopeRequirement : IAuthorizationRequirement
    {
        public HashSet<string> RequiredScope { get; }

        public ScopeRequirement(HashSet<string> requiredScope)
        {
            RequiredScope = requiredScope;
        }
    }
}
