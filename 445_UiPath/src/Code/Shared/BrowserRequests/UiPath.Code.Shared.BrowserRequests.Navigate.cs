/*
 * Navigates to a URL, and the reply carries a NavigateReturnCodes value. As with the focus reply,
 * the response derives from BaseResponse and declares its own retCode.
 */
#pragma warning disable 1591

namespace UiPath.Code.Shared.BrowserRequests
{
    using UiPath.CodeGenerator.Annotations;
    using System.Diagnostics.CodeAnalysis;

    [GeneratorSettings.CppConstructorValue(nameof(Id), BrowserNative.ENativeMessage.Navigate)]
    [GeneratorSettings.CppConstructorValue(nameof(MetadataFlags), MetadataFlags.None)]
    [GeneratorSettings.CppConstructorValue(nameof(Timeout), 60_000UL)]
    internal class GoToUrlRequest : BaseRequest
    {
        #region Private/Friend constants

        private const BrowserNative.ENativeMessage s_Id = BrowserNative.ENativeMessage.Navigate;
        private const MetadataFlags s_MetadataFlags = MetadataFlags.None;
        private const ulong s_Timeout = 60_000UL;

        #endregion

        //
        // Serializable members
        //

        [System.Text.Json.Serialization.JsonPropertyName("url")]
        public string Url { get; set; }

        public GoToUrlRequest()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// Stores the URL as given, and null or empty values are not rejected here.
        /// </summary>
        public GoToUrlRequest(string url)
            : base(BrowserNative.ENativeMessage.Navigate, MetadataFlags.None, 60_000UL)
        {
            Url = url;
        }
    }

    /// <summary>
    /// The C++ ForceSuccess override writes NavigateReturnCodes::Success into the same retCode that
    /// this property maps to.
    /// </summary>
    [GeneratorSettings.CppAdditionalClassBody("virtual void ForceSuccess() override { retCode = NavigateReturnCodes::Success; }")]
    internal class GoToUrlResponse : BaseResponse
    {
        [System.Text.Json.Serialization.JsonPropertyName("retCode")]
        public NavigateReturnCodes RetCode { get; set; }
    }
}

#pragma warning restore 1591
