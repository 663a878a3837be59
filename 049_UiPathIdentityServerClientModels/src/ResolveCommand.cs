namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// 
    /// </summary>
    public partial class ResolveCommand
    {
        /// <summary>
        /// Initializes a new instance of the ResolveCommand class.
        /// </summary>
        public ResolveCommand()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the ResolveCommand class.
        /// </summary>
        public ResolveCommand(string entityId = default(string), DirectoryEntityType? entityType = default(DirectoryEntityType?))
        {
            // Both arguments default to null, so an empty command carries no id and no type.
            EntityId = entityId;
            EntityType = entityType;
            // Invoked last so any partial hook can change the assigned values.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "entityId")]
        public string EntityId { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "entityType")]
        public DirectoryEntityType? EntityType { get; set; }

    }
}
