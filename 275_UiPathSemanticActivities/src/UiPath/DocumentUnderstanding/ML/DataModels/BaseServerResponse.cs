/*
 * Base for server responses; in Response, which opts in to JSON members, only ApiVersion is
 * mapped, so RawResponse is not read from JSON.
 */
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace UiPath.DocumentUnderstanding.ML.DataModels
{
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal abstract class BaseServerResponse
    {
        [JsonProperty("api_version")]
        public string ApiVersion { get; set; }
        public string RawResponse { get; set; }
    }
}
