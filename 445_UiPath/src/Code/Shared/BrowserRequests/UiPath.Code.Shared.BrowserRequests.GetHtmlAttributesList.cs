/*
 * Request and reply for listing an element's HTML attributes. The request sends nothing beyond its
 * fixed id, flags and timeout, and the reply returns the attributes as a list of strings.
 */
#pragma warning disable 1591

namespace UiPath.Code.Shared.BrowserRequests
{
    using UiPath.CodeGenerator.Annotations;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    [GeneratorSettings.CppConstructorValue(nameof(Id), BrowserNative.ENativeMessage.GetHtmlAttributesList)]
    [GeneratorSettings.CppConstructorValue(nameof(MetadataFlags), MetadataFlags.None)]
    [GeneratorSettings.CppConstructorValue(nameof(Timeout), 60_000UL)]
    internal class GetHtmlAttributesListRequest : BaseRequest
    {
        #region Private/Friend constants

        private const BrowserNative.ENativeMessage s_Id = BrowserNative.ENativeMessage.GetHtmlAttributesList;
        private const MetadataFlags s_MetadataFlags = MetadataFlags.None;
        private const ulong s_Timeout = 60_000UL;

        #endregion

        public GetHtmlAttributesListRequest()
            : base(BrowserNative.ENativeMessage.GetHtmlAttributesList, MetadataFlags.None, 60_000UL)
        {
        }
    }

    internal class GetHtmlAttributesListResponse : RequestRetCodeResponse
    {
        /// <summary>
        /// Shares the "htmlAttributes" key with GetAllHtmlAttributesResponse, but here the value is
        /// a string list, mapped to std::vector&lt;CComBSTR&gt; in C++. It starts empty rather than
        /// null.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("htmlAttributes")]
        [GeneratorSettings.TypeMapping(CodeGenerator.GenLanguage.Cpp, "std::vector<CComBSTR>")]
        public List<string> HtmlAttributes { get; set; } = new List<string>();
    }
}

#pragma warning restore 1591
