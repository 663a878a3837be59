/*
 * The body for creating an API resource, listing the user claims it carries.
 */
using System.Collections.Generic;

namespace UiPath.TestManager.Provisioner.IdentityServer.Api.Dto;

public class CreateApiResourceCommand
{
    public string Name { get; set; }
    public string DisplayName { get; set; }
    public List<string> UserClaims { get; set; }
}
