/*
 * Carries the connection parameters of a dataset, which DatasetConnection turns into its
 * Parameters JSON object.
 */
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Orchestrator.Analytics.Core.Model.SiSense.Common
{
    [ExcludeFromCodeCoverage]
    public class DatasetConnectionParameters
    {
        public const int ApiVersion = 2;

        /// <summary>
        /// Server, UserName, Password and Database have no null-handling attribute, so they follow
        /// the serializer's default; every property below them is left out of the JSON when null.
        /// </summary>
        public string Server { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public string Database { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string SisenseUserName { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string SisensePassword { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string CubeId { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string JsonColumns { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string JsonPath { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Table { get; set; }

        /// <summary>
        /// Encrypt and TrustServerCertificate are strings, not booleans, so whatever text is set is
        /// written as it stands.
        /// </summary>
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Encrypt { get; set; }

        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string TrustServerCertificate { get; set; }
    }
}
