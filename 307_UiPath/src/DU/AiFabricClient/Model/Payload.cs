/*
 * Models a prediction payload, made of string data with metadata tags, and an error body.
 * CreateSerialized fills the error body, using a default message when the input is blank, and
 * returns indented JSON.
 */
using System.Net;
using Newtonsoft.Json;

namespace UiPath.DU.AiFabricClient.Model
{
    public class SeldonData
    {
        [JsonProperty("strData")]
        public string StringData { get; set; }
        [JsonProperty("meta")]
        public MetaData Meta { get; set; }
    }

    public class MetaData
    {
        [JsonProperty("tags")]
        public MetaDataTags Tags { get; set; }
    }

    public class MetaDataTags
    {
        [JsonProperty("trace_id")]
        public string TraceId { get; set; }
        [JsonProperty("tenant_id")]
        public string TenantId { get; set; }
        /// <summary>
        /// This enum is written as its number by default, unlike SeldonErrorMessage, which stores
        /// the status code's name as a string.
        /// </summary>
        [JsonProperty("code")] 
        public HttpStatusCode StatusCode { get; set; }
        [JsonProperty("api_key")]
        public string ApiKey { get; set; }
        [JsonProperty("edition")]
        public string Edition { get; set; }
        [JsonProperty("encoding")]
        public bool Encoding { get; set; } 
    }
    
    public class SeldonErrorMessage
    {
        [JsonProperty("code")]
        public string StatusCode { get; set; }
        [JsonProperty("message")]
        public string Message { get; set; }
        [JsonProperty("stacktrace")]
        public string ErrorTrace { get; set; }
        [JsonProperty("trace_id")]
        public string ErrorTraceId { get; set; }
        /// <summary>
        /// Null, empty or whitespace messages become the fallback text. ErrorTrace is never set, so
        /// it serializes as null. For example, (" ", HttpStatusCode.NotFound, "t1") yields code
        /// "NotFound", the fallback message and trace_id "t1".
        /// </summary>
        public static string CreateSerialized(string errorMessage, HttpStatusCode statusCode, string traceId)
        {
            if (string.IsNullOrWhiteSpace(errorMessage))
            {
                errorMessage = "ML Skill unavailable";
            }

            var seldonResponse = new SeldonErrorMessage
            {
                StatusCode = statusCode.ToString(),
                Message = errorMessage,
                ErrorTraceId = traceId
            };
            return JsonConvert.SerializeObject(seldonResponse, Formatting.Indented);
        }
    }
}
