/*
 * Holds the identity server audience names and the standard OpenID Connect discovery document
 * path.
 */
namespace UiPath.TestManagementHub.WebApiCommon.Security;

public static class IdentityServerProperties
{
    public const string IdentityServerAudience = "TestManager";
    public const string IdentityServerApiAudience = "IdentityServerApi";
    public const string IdentityMetadataPath = "/.well-known/openid-configuration";
}
