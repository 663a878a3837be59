namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// This Request can be used on a scope or pass null to search all
    ///             directories/Groups/Users Claims
    /// </summary>
    public partial class BulkResolveByNameCommand
    {
        /// <summary>
        /// Initializes a new instance of the BulkResolveByNameCommand class.
        /// </summary>
        public BulkResolveByNameCommand()
        {
            // Defaults added in another part of the partial class apply after construction.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the BulkResolveByNameCommand class.
        /// </summary>
        public BulkResolveByNameCommand(IList<string> entityNames = default(IList<string>), DirectoryEntityType? entityType = default(DirectoryEntityType?), string scope = default(string))
        {
            // Per the class summary, a null scope means all directories, groups and users are
            // searched.
            EntityNames = entityNames;
            // EntityType is nullable, so leaving it unset gives null rather than the enum's first
            // member.
            EntityType = entityType;
            Scope = scope;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Names are sent as given. Duplicates and empty strings are not filtered here.
        /// </summary>
        [JsonProperty(PropertyName = "entityNames")]
        public IList<string> EntityNames { get; set; }

        [JsonProperty(PropertyName = "entityType")]
        public DirectoryEntityType? EntityType { get; set; }

        [JsonProperty(PropertyName = "scope")]
        public string Scope { get; set; }

    }
}
