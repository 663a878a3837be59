/*
 * Carries the request for the currently focused HTML element and the reply that returns a
 * FromFocusResult code and that element's custom id.
 */
#pragma warning disable 1591

namespace UiPath.Code.Shared.BrowserRequests
{
    using UiPath.CodeGenerator.Annotations;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// The id, flags and timeout appear three times, in these attributes, in the private constants
    /// and in the base call, so keep all three in step.
    /// </summary>
    [GeneratorSettings.CppConstructorValue(nameof(Id), BrowserNative.ENativeMessage.GetFocusedHtmlElement)]
    [GeneratorSettings.CppConstructorValue(nameof(MetadataFlags), MetadataFlags.None)]
    [GeneratorSettings.CppConstructorValue(nameof(Timeout), 60_000UL)]
    internal class FromFocusRequest : BaseRequest
    {
        #region Private/Friend constants

        private const BrowserNative.ENativeMessage s_Id = BrowserNative.ENativeMessage.GetFocusedHtmlElement;
        private const MetadataFlags s_MetadataFlags = MetadataFlags.None;
        private const ulong s_Timeout = 60_000UL;

        #endregion

        public FromFocusRequest()
            : base(BrowserNative.ENativeMessage.GetFocusedHtmlElement, MetadataFlags.None, 60_000UL)
        {
        }
    }

    /// <summary>
    /// Derives from BaseResponse rather than RequestRetCodeResponse, so it declares its own
    /// "retCode" typed as FromFocusResult. The C++ ForceSuccess body writes that same member.
    /// </summary>
    [GeneratorSettings.CppAdditionalClassBody("virtual void ForceSuccess() override { retCode = FromFocusResult::Success; }")]
    internal class FromFocusResponse : BaseResponse
    {
        [System.Text.Json.Serialization.JsonPropertyName("retCode")]
        public FromFocusResult RetCode { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("customId")]
        public string CustomId { get; set; } = string.Empty;
    }
}

#pragma warning restore 1591
