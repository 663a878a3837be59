/*
 * Explicit values 0 to 2 keep each member's number stable if reordered.
 */
namespace UiPath.IdentityServer.Infrastructure.Data.Entities
{
    public enum ExternalUserMappingStrategy
    {
        ByUserEmail = 0,
        ByUserName = 1,
        ByExternalProviderKey = 2
    }
}
