/*
 * Describes one failed item from a queue operation: its ordinal, an error code and a message, read
 * from Pascal-case JSON names.
 */
using Microsoft.Rest;
using Newtonsoft.Json;
namespace UiPath.Web.Client19_10.Models
{
    public class FailedQueueItemDto
    {
        public FailedQueueItemDto()
        {
        }
        /// <summary>
        /// All three values are optional and stay null when omitted, so a reader must check each
        /// before use.
        /// </summary>
        public FailedQueueItemDto(int? ordinal = default(int?), FailedQueueItemDtoErrorCode? errorCode = default(FailedQueueItemDtoErrorCode?), string errorMessage = default(string))
        {
            Ordinal = ordinal;
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
        }

        [JsonProperty(PropertyName = "Ordinal")]
        public int? Ordinal { get; set; }

        [JsonProperty(PropertyName = "ErrorCode")]
        public FailedQueueItemDtoErrorCode? ErrorCode { get; set; }

        [JsonProperty(PropertyName = "ErrorMessage")]
        public string ErrorMessage { get; set; }
    }
}
