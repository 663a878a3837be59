using Microsoft.Rest;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;

namespace UiPath.IdentityServer.Client.Models
{
    /// <summary>
    /// 
    /// </summary>
    public partial class UpdateApiResourceCommand
    {
        /// <summary>
        /// Initializes a new instance of the UpdateApiResourceCommand class.
        /// </summary>
        public UpdateApiResourceCommand()
        {
            // The parameterless constructor leaves every property null.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the UpdateApiResourceCommand class.
        /// </summary>
        public UpdateApiResourceCommand(string name = default(string), string displayName = default(string), IList<string> userClaims = default(IList<string>))
        {
            // All three fields default to null; a null field is sent as JSON null unless settings
            // drop nulls.
            Name = name;
            DisplayName = displayName;
            // The claims list is stored by reference, not copied.
            UserClaims = userClaims;
            // Invoked last so a partial hook can set defaults after the assignments.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "userClaims")]
        public IList<string> UserClaims { get; set; }

    }
}
