/*
 * Checks whether an element is valid, with options to check its virtual id and to bring it into
 * view. The reply adds a bool for the bring-into-view result to the inherited return code.
 */
#pragma warning disable 1591

namespace UiPath.Code.Shared.BrowserRequests
{
    using UiPath.CodeGenerator.Annotations;
    using System.Diagnostics.CodeAnalysis;

    [GeneratorSettings.CppConstructorValue(nameof(Id), BrowserNative.ENativeMessage.IsHtmlElemValid)]
    [GeneratorSettings.CppConstructorValue(nameof(MetadataFlags), MetadataFlags.None)]
    [GeneratorSettings.CppConstructorValue(nameof(Timeout), 60_000UL)]
    internal class IsHtmlElementValidRequest : BaseRequest
    {
        #region Private/Friend constants

        private const BrowserNative.ENativeMessage s_Id = BrowserNative.ENativeMessage.IsHtmlElemValid;
        private const MetadataFlags s_MetadataFlags = MetadataFlags.None;
        private const ulong s_Timeout = 60_000UL;

        #endregion

        //
        // Serializable members
        //

        [System.Text.Json.Serialization.JsonPropertyName("checkVirtualId")]
        public bool CheckVirtualId { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("bringIntoViewVirtualId")]
        public bool BringIntoViewVirtualId { get; set; }

        /// <summary>
        /// Both options default to false.
        /// </summary>
        public IsHtmlElementValidRequest()
            : this(false, false)
        {
        }

        /// <summary>
        /// The parameter bringIntoView is stored in BringIntoViewVirtualId, which is sent under the
        /// key "bringIntoViewVirtualId".
        /// </summary>
        public IsHtmlElementValidRequest(bool checkVirtualId, bool bringIntoView)
            : base(BrowserNative.ENativeMessage.IsHtmlElemValid, MetadataFlags.None, 60_000UL)
        {
            CheckVirtualId = checkVirtualId;
            BringIntoViewVirtualId = bringIntoView;
        }
    }

    internal class IsHtmlElementValidResponse : RequestRetCodeResponse
    {
        /// <summary>
        /// Stays false when the reply omits the key, so a missing value cannot be told apart from a
        /// reported false.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("bringIntoViewResult")]
        public bool BringIntoViewResult { get; set; }
    }
}

#pragma warning restore 1591
