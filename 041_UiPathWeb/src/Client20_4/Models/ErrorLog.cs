namespace UiPath.Web.Client20_4.Models
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    /// <summary>
    /// Its named fields are Level, Source; the others are kept in <see cref="AdditionalProperties"/>.
    /// </summary>
    public partial class ErrorLog
    {
        public ErrorLog()
        {
            CustomInit();
        }

        public ErrorLog(ErrorLogLevel? level = default(ErrorLogLevel?), ErrorLogSource? source = default(ErrorLogSource?))
        {
            Level = level;
            Source = source;
            CustomInit();
        }

        /// <summary>
        /// An initialization method that performs custom operations like setting defaults
        /// </summary>
        partial void CustomInit();

        [JsonProperty(PropertyName = "level")]
        public ErrorLogLevel? Level { get; set; }

        [JsonProperty(PropertyName = "source")]
        public ErrorLogSource? Source { get; set; }

        /// <summary>
        /// The fields of this model that the sources do not name, kept as the service sends them
        /// and written back the same way.
        /// </summary>
        [JsonExtensionData]
        public IDictionary<string, object> AdditionalProperties { get; set; }
    }
}
