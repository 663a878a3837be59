/*
 * Plain holder for client id, client secret and tenant id strings.
 */
namespace UiPath.IdentityServer.Infrastructure.Data.Entities
{
public class AadConnectionData
    {
        public string ClientId { get; set; }
        public string ClientSecret { get; set; }
        public string TenantId { get; set; }
    }
}
