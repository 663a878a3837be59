namespace UiPath.IdentityServer.Client.Models
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// A SCIM patch: the schemas and the list of operations (op, path, value) to apply.
    /// </summary>
    public partial class UpdateUserCommandSCIM
    {
        [JsonProperty(PropertyName = "schemas")]
        public IList<string> Schemas { get; set; }

        [JsonProperty(PropertyName = "operations")]
        public IList<object> Operations { get; set; }
    }
}
