/*
 * Input for updating an API resource, with the same fields as the create command.
 */
using System.Collections.Generic;

namespace UiPath.IdentityServer.Web.Application.Commands.ApiResource
{
    public class UpdateApiResourceCommand
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public List<string> UserClaims { get; set; }

    }
}
