#pragma warning disable 1591

namespace UiPath.Code.Shared.BrowserRequests
{
    /// <summary>
    /// Asks the hook for data that the browser side needs beside the request itself.
    /// </summary>
    [System.Flags]
    internal enum MetadataFlags
    {
        None = 0,
        NeedsPositionData = 0x1
    }

    /// <summary>
    /// The header of every browser request: which message it is, what it needs and how long the
    /// caller waits for it, in milliseconds.
    /// </summary>
    internal class BaseRequest
    {
        [System.Text.Json.Serialization.JsonPropertyName("id")]
        public BrowserNative.ENativeMessage Id { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("metadataFlags")]
        public MetadataFlags MetadataFlags { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("timeout")]
        public ulong Timeout { get; set; }

        public BaseRequest()
        {
        }

        public BaseRequest(BrowserNative.ENativeMessage id, MetadataFlags metadataFlags, ulong timeout)
        {
            Id = id;
            MetadataFlags = metadataFlags;
            Timeout = timeout;
        }
    }

    /// <summary>
    /// A request sent with <see cref="MetadataFlags.NeedsPositionData"/>: the hook adds the browser
    /// window's position before it goes to the page.
    /// </summary>
    internal class RequestWithBrowserWindowPosition : BaseRequest
    {
        public RequestWithBrowserWindowPosition()
        {
        }

        public RequestWithBrowserWindowPosition(BrowserNative.ENativeMessage id, MetadataFlags metadataFlags, ulong timeout)
            : base(id, metadataFlags, timeout)
        {
        }
    }

    internal class BaseResponse
    {
        /// <summary>
        /// Log lines of the SAP SDK gathered while the request ran; they go back with the answer,
        /// errors included.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("sapSdkLogs")]
        public string[] SapSdkLogs { get; set; }
    }

    internal enum RequestRetCode
    {
        Success = 0,
        Fail
    }

    internal class RequestRetCodeResponse : BaseResponse
    {
        [System.Text.Json.Serialization.JsonPropertyName("retCode")]
        public RequestRetCode RetCode { get; set; }

        public RequestRetCodeResponse()
        {
        }

        public RequestRetCodeResponse(RequestRetCode retCode)
        {
            RetCode = retCode;
        }
    }

    internal enum FromFocusResult
    {
        Success = 0
    }

    internal enum NavigateReturnCodes
    {
        Success = 0
    }

    internal class GetAttributeFlags
    {
    }

    internal class GetActiveTabResponse : RequestRetCodeResponse
    {
    }
}

#pragma warning restore 1591
