/*
 * Request and reply for reading the page's device pixel ratio. The request has no payload, and the
 * reply returns the value in a single float field.
 */
#pragma warning disable 1591

namespace UiPath.Code.Shared.BrowserRequests
{
    using UiPath.CodeGenerator.Annotations;
    using System.Diagnostics.CodeAnalysis;

    [GeneratorSettings.CppConstructorValue(nameof(Id), BrowserNative.ENativeMessage.GetHtmlDevicePixelRatio)]
    [GeneratorSettings.CppConstructorValue(nameof(MetadataFlags), MetadataFlags.None)]
    [GeneratorSettings.CppConstructorValue(nameof(Timeout), 60_000UL)]
    internal class HtmlDevicePixelRatioRequest : BaseRequest
    {
        #region Private/Friend constants

        private const BrowserNative.ENativeMessage s_Id = BrowserNative.ENativeMessage.GetHtmlDevicePixelRatio;
        private const MetadataFlags s_MetadataFlags = MetadataFlags.None;
        private const ulong s_Timeout = 60_000UL;

        #endregion

        public HtmlDevicePixelRatioRequest()
            : base(BrowserNative.ENativeMessage.GetHtmlDevicePixelRatio, MetadataFlags.None, 60_000UL)
        {
        }
    }

    internal class HtmlDevicePixelRatioResponse : RequestRetCodeResponse
    {
        /// <summary>
        /// The property name drops the "devicePixelRatio" prefix of its JSON key. Renaming the
        /// property leaves the wire format alone, but editing the key string changes it.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("devicePixelRatioPercentage")]
        public float RatioPercentage { get; set; }
    }
}

#pragma warning restore 1591
