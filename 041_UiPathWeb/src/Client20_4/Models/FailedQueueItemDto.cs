namespace UiPath.Web.Client20_4.Models
{
    using Microsoft.Rest;
    using Newtonsoft.Json;
    
    /// <summary>
    /// Data transfer object to encapsulate a failed queue item inside a queue
    /// transaction
    /// </summary>
    public class FailedQueueItemDto
    {
        /// <summary>
        /// Initializes a new instance of the FailedQueueItemDto class.
        /// </summary>
        public FailedQueueItemDto() { }
    
        /// <summary>
        /// Initializes a new instance of the FailedQueueItemDto class.
        /// </summary>
        public FailedQueueItemDto(int? ordinal = default(int?), FailedQueueItemDtoErrorCode? errorCode = default(FailedQueueItemDtoErrorCode?), string errorMessage = default(string))
        {
            // Ordinal is the position of the failed item within the submitted batch and is used to
            // match the error to the item that was sent.
            Ordinal = ordinal;
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
        }
    
        /// <summary>
        /// Index => the item index in the transaction
        /// </summary>
        [JsonProperty(PropertyName = "Ordinal")]
        public int? Ordinal { get; set; }
        /// <summary>
        /// Null when the server omits the code; ErrorMessage may still explain the failure.
        /// </summary>
        [JsonProperty(PropertyName = "ErrorCode")]
        public FailedQueueItemDtoErrorCode? ErrorCode { get; set; }
        [JsonProperty(PropertyName = "ErrorMessage")]
        public string ErrorMessage { get; set; }
    }
}
