/*
 * The immutable caller identity used for flag evaluation: the user, account and tenant ids and the
 * publisher name are set once by the constructor, without null checks.
 */
namespace UiPath.Core.FeatureGovernance.Model
{
    public class UserIdentificationContext
    {
        public string UserId { get; }
        public string AccountId { get; }
        public string TenantId { get; }
        public string PublisherName { get; }
        public UserIdentificationContext(string userId, string accountId, string tenantId, string publisherName)
        {
            UserId = userId;
            AccountId = accountId;
            TenantId = tenantId;
            PublisherName = publisherName;
        }
    }
}
