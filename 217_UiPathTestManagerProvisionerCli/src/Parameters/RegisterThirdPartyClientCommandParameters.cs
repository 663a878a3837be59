/*
 * Registration parameters for a third-party client: its id, name, secret and list of scopes, on
 * top of the identity data.
 */
using System.Collections.Generic;

namespace UiPath.TestManager.Provisioner.Cli.Parameters;

public class RegisterThirdPartyClientCommandParameters : RegisterCommandParameters
{
    public string ClientId { get; set; }
    public string ClientName { get; set; }
    public string ClientSecret { get; set; }
    public List<string> ClientScopes { get; set; }
}
