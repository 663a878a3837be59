namespace UiPath.Orchestrator.Core.Entities
{
    /// <summary>
    /// A tenant's default credential store for one kind of resource.
    /// </summary>
    public class DefaultCredentialStore
    {
        /// <summary>
        /// The resource kinds, as the numbers stored in the ResourceType column.
        /// </summary>
        public static class ResourceType
        {
            public const int Connection = 0;
            public const int Asset = 1;
            public const int Robot = 2;
        }

        public int TenantId { get; set; }

        public int Resource { get; set; }

        public long CredentialStoreId { get; set; }
    }
}
