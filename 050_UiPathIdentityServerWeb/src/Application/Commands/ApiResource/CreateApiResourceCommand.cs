/*
 * Input for creating an API resource: name, display name and a list of user claims.
 */
using System.Collections.Generic;

namespace UiPath.IdentityServer.Web.Application.Commands.ApiResource
{
    public class CreateApiResourceCommand
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }


        public List<string> UserClaims { get; set; }

    }
}
