namespace UiPath.TestManager.Provisioner.IdentityServer.Api.Dto;

/// <summary>
/// One claim of an identity within the profile.
/// </summary>
public class Claim
{
    public string Type { get; set; }
    public string Value { get; set; }
    public string ValueType { get; set; }
    public string Issuer { get; set; }
    public string OriginalIssuer { get; set; }
}
