/*
 * Replaces a tab and navigates to a URL. The reply returns the custom id of the new tab alongside
 * its inherited return code.
 */
#pragma warning disable 1591

namespace UiPath.Code.Shared.BrowserRequests
{
    using UiPath.CodeGenerator.Annotations;
    using System.Diagnostics.CodeAnalysis;

    [GeneratorSettings.CppConstructorValue(nameof(Id), BrowserNative.ENativeMessage.ReplaceTabAndNavigate)]
    [GeneratorSettings.CppConstructorValue(nameof(MetadataFlags), MetadataFlags.None)]
    [GeneratorSettings.CppConstructorValue(nameof(Timeout), 60_000UL)]
    internal class ReplaceTabAndNavigateRequest : BaseRequest
    {
        #region Private/Friend constants

        private const BrowserNative.ENativeMessage s_Id = BrowserNative.ENativeMessage.ReplaceTabAndNavigate;
        private const MetadataFlags s_MetadataFlags = MetadataFlags.None;
        private const ulong s_Timeout = 60_000UL;

        #endregion

        //
        // Serializable members
        //

        [System.Text.Json.Serialization.JsonPropertyName("url")]
        public string Url { get; set; }

        /// <summary>
        /// Defaults to an empty URL through the one-argument constructor.
        /// </summary>
        public ReplaceTabAndNavigateRequest()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// Uses the same fixed id, flags and 60_000 timeout as the attributes, and only the URL
        /// varies between instances.
        /// </summary>
        public ReplaceTabAndNavigateRequest(string url)
            : base(BrowserNative.ENativeMessage.ReplaceTabAndNavigate, MetadataFlags.None, 60_000UL)
        {
            Url = url;
        }
    }

    internal class ReplaceTabAndNavigateResponse : RequestRetCodeResponse
    {
        /// <summary>
        /// Starts empty, so a reply without "newTabCustomId" yields an empty string rather than
        /// null.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("newTabCustomId")]
        public string NewTabCustomId { get; set; } = string.Empty;
    }
}

#pragma warning restore 1591
