/*
 * Identity data with claims, an actor chain and claim-type names, filled from server responses.
 */
using System.Collections.Generic;

namespace UiPath.TestManager.Provisioner.IdentityServer.Api.Dto;

public class ClaimsIdentity
{
    /// <summary>
    /// These properties have private setters, so code outside the class can only read them.
    /// </summary>
    public string AuthenticationType { get; private set; }
    public bool? IsAuthenticated { get; private set; }
    public ClaimsIdentity Actor { get; set; }
    public object BootstrapContext { get; set; }
    public IList<Claim> Claims { get; private set; }
    public string Label { get; set; }
    public string Name { get; private set; }
    public string NameClaimType { get; private set; }
    public string RoleClaimType { get; private set; }
}
