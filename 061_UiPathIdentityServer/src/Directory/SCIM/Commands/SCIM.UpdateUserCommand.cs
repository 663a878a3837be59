/*
 * Models a SCIM PATCH body: a schema list and an ordered list of operations, each naming an op, a
 * target path and a value.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UiPath.IdentityServer.Directory.SCIM.Commands
{
    public class UpdateUserCommandSCIM 
    {
        [JsonProperty(PropertyName = "schemas")]
        public List<string> Schemas { get; set; }

        [JsonProperty(PropertyName = "operations")]
        public List<ScimOperation> Operations { get; set; }
    }

    public class ScimOperation
    {
        [JsonProperty(PropertyName = "op")]
        public string Op { get; set; }

        [JsonProperty(PropertyName = "path")]
        public string Path { get; set; }

        /// <summary>
        /// Declared dynamic so it can hold whatever JSON the operation carries, from a plain string
        /// to an object or an array.
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public dynamic Value { get; set; }
    }

    public class Value
    {
        [JsonProperty("$ref")]
        public dynamic Ref { get; set; }

        [JsonProperty("value")]
        public string InnerValue { get; set; }
    }
}
