using System.Text.Json.Serialization;
using UiPath.Code.Shared.BrowserNative;
using UiPath.Code.Shared.BrowserRequests;

namespace WebAppDotNetHook.Messaging.Forwarding
{
    /// <summary>
    /// Where a frame's script asks its request to go next.
    /// </summary>
    enum CrossFrameForwardType
    {
        ToSameFrame,
        ToParentFrame,
        ToChildFrame,
        ToTargetFrame,
        SameFrameFallback
    }

    /// <summary>
    /// A frame as the scripts name it: by the driver's frame id, or by its index among its
    /// parent's frames.
    /// </summary>
    class TargetFrameId
    {
        [JsonPropertyName("frameId")]
        public double? FrameId { get; set; }

        [JsonPropertyName("childFrameIndexInParent")]
        public int? ChildFrameIndexInParent { get; set; }
    }

    /// <summary>
    /// A script's answer: either its own result, or a forward to run the request again elsewhere.
    /// </summary>
    class ResponseWithCrossFrameForward : BaseResponse
    {
        [JsonPropertyName("crossFrameForward")]
        public CrossFrameForward CrossFrameForward { get; set; }
    }

    class CrossFrameForward
    {
        [JsonPropertyName("header")]
        public CrossFrameForwardHeader Header { get; set; }

        [JsonPropertyName("data")]
        public CrossFrameForwardData Data { get; set; }
    }

    /// <summary>
    /// The header of the request being forwarded, with the index of the call that started it.
    /// </summary>
    class CrossFrameForwardHeader : BaseRequest
    {
        [JsonPropertyName("requestIdx")]
        public int RequestIdx { get; set; }

        [JsonPropertyName("tabId")]
        public double TabId { get; set; }

        [JsonPropertyName("customId")]
        public string CustomId { get; set; } = string.Empty;
    }

    class CrossFrameForwardData
    {
        [JsonPropertyName("forwardType")]
        public CrossFrameForwardType ForwardType { get; set; }

        /// <summary>
        /// A forward to a child that can't be found runs in the same frame instead.
        /// </summary>
        [JsonPropertyName("canFallbackToSameFrame")]
        public bool CanFallbackToSameFrame { get; set; }

        [JsonPropertyName("targetFrameId")]
        public TargetFrameId TargetFrameId { get; set; }

        /// <summary>
        /// The script's own state, handed to the next frame as is.
        /// </summary>
        [JsonPropertyName("customData")]
        public object CustomData { get; set; }

        /// <summary>
        /// What the caller gets when the forward can't be followed.
        /// </summary>
        [JsonPropertyName("errorResult")]
        public object ErrorResult { get; set; }
    }

    /// <summary>
    /// What the next frame gets beside the request: the forward's type and data, the frame it came
    /// from, the call's index and the logs so far.
    /// </summary>
    class CrossFrameInputData
    {
        [JsonPropertyName("forwardType")]
        public CrossFrameForwardType ForwardType { get; }

        [JsonPropertyName("customData")]
        public object CustomData { get; }

        [JsonPropertyName("sourceFrameId")]
        public TargetFrameId SourceFrameId { get; }

        [JsonPropertyName("requestIdx")]
        public int RequestIdx { get; }

        [JsonPropertyName("sapSdkLogs")]
        public string[] SapSdkLogs { get; }

        public CrossFrameInputData(CrossFrameForwardType forwardType, object customData, TargetFrameId sourceFrameId, int requestIdx, string[] sapSdkLogs)
        {
            ForwardType = forwardType;
            CustomData = customData;
            SourceFrameId = sourceFrameId;
            RequestIdx = requestIdx;
            SapSdkLogs = sapSdkLogs;
        }
    }

    /// <summary>
    /// The forwarded request, addressed to the target frame.
    /// </summary>
    class RequestWithCrossFrameInput : BaseRequest
    {
        [JsonPropertyName("crossFrameInput")]
        public CrossFrameInputData CrossFrameInput { get; }

        [JsonPropertyName("tabId")]
        public double TabId { get; }

        [JsonPropertyName("frameId")]
        public double FrameId { get; }

        [JsonPropertyName("customId")]
        public string CustomId { get; }

        public RequestWithCrossFrameInput(CrossFrameInputData crossFrameInput, ENativeMessage id, MetadataFlags metadataFlags, ulong timeout, double tabId, double frameId, string customId)
            : base(id, metadataFlags, timeout)
        {
            CrossFrameInput = crossFrameInput;
            TabId = tabId;
            FrameId = frameId;
            CustomId = customId;
        }
    }

    /// <summary>
    /// The answer of <see cref="CodeGenScripts.FrameGetIdxInParent"/>.
    /// </summary>
    class EmbeddedFrameGetIdxInParentResponse
    {
        [JsonPropertyName("frameIdxInParent")]
        public int FrameIdxInParent { get; set; }
    }
}
