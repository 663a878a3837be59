/*
 * Holds the grant type name "accessTokenDelegation" for an extension grant.
 */
namespace UiPath.IdentityServer.Common
{
    public static class UiGrantTypes
    {
        public const string AccessTokenExtensionGrantName = "accessTokenDelegation";
    }
}
