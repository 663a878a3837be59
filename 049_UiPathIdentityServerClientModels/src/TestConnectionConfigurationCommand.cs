namespace UiPath.IdentityServer.Client.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;

    /// <summary>
    /// 
    /// </summary>
    public partial class TestConnectionConfigurationCommand
    {
        /// <summary>
        /// Initializes a new instance of the
        /// TestConnectionConfigurationCommand class.
        /// </summary>
        public TestConnectionConfigurationCommand()
        {
            // The parameterless constructor leaves both fields null and still runs the hook.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the
        /// TestConnectionConfigurationCommand class.
        /// </summary>
        public TestConnectionConfigurationCommand(string type = default(string), string configuration = default(string))
        {
            // Type and configuration are opaque strings; the configuration content is not parsed
            // here.
            Type = type;
            Configuration = configuration;
            // Runs after assignment so a partial hook sees both values.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public string Type { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "configuration")]
        public string Configuration { get; set; }

    }
}
