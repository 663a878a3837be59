using System.Collections.Generic;

namespace UiPath.TestManager.Provisioner.IdentityServer.Api.Dto;

/// <summary>
/// The signed-in user's profile: the identities the server knows the user by, with their claims.
/// </summary>
public class UserProfile
{
    public IList<Claim> Claims { get; set; }
    public IList<ClaimsIdentity> Identities { get; set; }
    public ClaimsIdentity Identity { get; set; }
}
