namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    public partial class AssumeUserIdentityCommand
    {
        /// <summary>
        /// Initializes a new instance of the AssumeUserIdentityCommand class.
        /// </summary>
        public AssumeUserIdentityCommand()
        {
            // CustomInit runs in both constructors so that any defaults set in another part of
            // this partial class apply however the object is built. If no part implements it, the
            // call compiles away.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the AssumeUserIdentityCommand class.
        /// </summary>
        public AssumeUserIdentityCommand(string actorToken = default(string), System.Guid? partitionGlobalId = default(System.Guid?), System.Guid? userId = default(System.Guid?), IList<string> scopes = default(IList<string>))
        {
            // The values are assigned before CustomInit, so CustomInit sees and can override them.
            ActorToken = actorToken;
            PartitionGlobalId = partitionGlobalId;
            UserId = userId;
            // The list is stored as given, not copied. Later changes to the caller's list show up
            // in the serialized body.
            Scopes = scopes;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// Each JsonProperty name fixes the JSON key. Renaming the C# property is harmless, but
        /// changing PropertyName changes what the service receives.
        /// </summary>
        [JsonProperty(PropertyName = "actorToken")]
        public string ActorToken { get; set; }

        /// <summary>
        /// Nullable, so leaving it unset gives null rather than a default Guid.
        /// </summary>
        [JsonProperty(PropertyName = "partitionGlobalId")]
        public System.Guid? PartitionGlobalId { get; set; }

        [JsonProperty(PropertyName = "userId")]
        public System.Guid? UserId { get; set; }

        [JsonProperty(PropertyName = "scopes")]
        public IList<string> Scopes { get; set; }

    }
}
