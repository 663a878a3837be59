namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// 
    /// </summary>
    public partial class ResolveByNameCommand
    {
        /// <summary>
        /// Initializes a new instance of the ResolveByNameCommand class.
        /// </summary>
        public ResolveByNameCommand()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the ResolveByNameCommand class.
        /// </summary>
        public ResolveByNameCommand(string entityName = default(string), DirectoryEntityType? entityType = default(DirectoryEntityType?))
        {
            // Both fields are optional; a null entity type is serialized as a JSON null unless
            // serializer settings drop nulls.
            EntityName = entityName;
            EntityType = entityType;
            // Runs after assignment so a partial hook sees the name and type.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "entityName")]
        public string EntityName { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "entityType")]
        public DirectoryEntityType? EntityType { get; set; }

    }
}
