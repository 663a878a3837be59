namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;

    /// <summary>
    /// 
    /// </summary>
    public partial class RegenerateReferenceTokenCommand
    {
        /// <summary>
        /// Initializes a new instance of the RegenerateReferenceTokenCommand
        /// class.
        /// </summary>
        public RegenerateReferenceTokenCommand()
        {
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the RegenerateReferenceTokenCommand
        /// class.
        /// </summary>
        public RegenerateReferenceTokenCommand(System.DateTime expiration)
        {
            // Expiration is a non-nullable DateTime, so an omitted value is always sent as
            // DateTime.MinValue rather than left out.
            Expiration = expiration;
            // Called after assignment so a partial hook can validate or replace the expiration.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "expiration")]
        public System.DateTime Expiration { get; set; }

    }
}
