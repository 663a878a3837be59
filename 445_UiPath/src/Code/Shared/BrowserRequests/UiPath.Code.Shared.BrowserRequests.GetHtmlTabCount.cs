/*
 * Asks for the browser's tab count and gets the count back as an int in the reply.
 */
#pragma warning disable 1591

namespace UiPath.Code.Shared.BrowserRequests
{
    using UiPath.CodeGenerator.Annotations;
    using System.Diagnostics.CodeAnalysis;

    [GeneratorSettings.CppConstructorValue(nameof(Id), BrowserNative.ENativeMessage.GetTabCount)]
    [GeneratorSettings.CppConstructorValue(nameof(MetadataFlags), MetadataFlags.None)]
    [GeneratorSettings.CppConstructorValue(nameof(Timeout), 60_000UL)]
    internal class GetTabCountRequest : BaseRequest
    {
        #region Private/Friend constants

        private const BrowserNative.ENativeMessage s_Id = BrowserNative.ENativeMessage.GetTabCount;
        private const MetadataFlags s_MetadataFlags = MetadataFlags.None;
        private const ulong s_Timeout = 60_000UL;

        #endregion

        /// <summary>
        /// Passes the same id, flags and 60_000 timeout that the class attributes and constants
        /// hold.
        /// </summary>
        public GetTabCountRequest()
            : base(BrowserNative.ENativeMessage.GetTabCount, MetadataFlags.None, 60_000UL)
        {
        }
    }

    internal class GetTabCountResponse : RequestRetCodeResponse
    {
        /// <summary>
        /// Stays 0 if the reply omits "tabCount", because System.Text.Json leaves properties
        /// without a key at their defaults.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("tabCount")]
        public int TabCount { get; set; }
    }
}

#pragma warning restore 1591
