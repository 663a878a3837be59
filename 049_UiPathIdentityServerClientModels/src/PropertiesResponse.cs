namespace UiPath.IdentityServer.Client.Models
{
    using Newtonsoft.Json;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// 
    /// </summary>
    public partial class PropertiesResponse
    {
        /// <summary>
        /// Initializes a new instance of the PropertiesResponse class.
        /// </summary>
        public PropertiesResponse()
        {
            // CustomInit is a partial hook; if no partial body exists the call compiles away to
            // nothing.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the PropertiesResponse class.
        /// </summary>
        public PropertiesResponse(IDictionary<string, string> properties = default)
        {
            // The dictionary is stored as given, so later changes by the caller show up in this
            // object.
            Properties = properties;
            // CustomInit runs after the property is set, so a partial implementation sees the
            // passed value and may override it.
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        /// <summary>
        /// </summary>
        [JsonProperty(PropertyName = "properties")]
        public IDictionary<string, string> Properties { get; set; }

    }
}
