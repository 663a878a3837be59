/*
 * Asks for an element's HTML attributes as name/value pairs, optionally narrowed by a restriction
 * mode, a list of attribute names and a set of flags. The reply holds the resulting map.
 */
#pragma warning disable 1591

namespace UiPath.Code.Shared.BrowserRequests
{
    using UiPath.CodeGenerator.Annotations;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    [GeneratorSettings.CppConstructorValue(nameof(Id), BrowserNative.ENativeMessage.GetHtmlAttrValuesList)]
    [GeneratorSettings.CppConstructorValue(nameof(MetadataFlags), MetadataFlags.None)]
    [GeneratorSettings.CppConstructorValue(nameof(Timeout), 60_000UL)]
    internal class GetAllHtmlAttributesRequest : BaseRequest
    {
        #region Private/Friend constants

        private const BrowserNative.ENativeMessage s_Id = BrowserNative.ENativeMessage.GetHtmlAttrValuesList;
        private const MetadataFlags s_MetadataFlags = MetadataFlags.None;
        private const ulong s_Timeout = 60_000UL;

        #endregion

        //
        // Serializable members
        //

        [System.Text.Json.Serialization.JsonPropertyName("attributeRestrictionMode")]
        [GeneratorSettings.TypeMapping(CodeGenerator.GenLanguage.TypeScript_Old, "number")]
        public CommonDefines.AttrListRestrictionMode AttributeRestrictionMode { get; set; }

        /// <summary>
        /// Starts as an empty list, so names can be added without a null check. The C++ side maps
        /// it to std::vector&lt;CString&gt;.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("attributeNamesToRestrict")]
        [GeneratorSettings.TypeMapping(CodeGenerator.GenLanguage.Cpp, "std::vector<CString>")]
        public List<string> AttributeNamesToRestrict { get; set; } = new List<string>();

        /// <summary>
        /// Each request gets its own GetAttributeFlags instance by default, so two requests do not
        /// share one flags object unless it is assigned.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("getAttributeFlags")]
        public GetAttributeFlags GetAttributeFlags { get; set; } = new GetAttributeFlags();

        public GetAllHtmlAttributesRequest()
            : base(BrowserNative.ENativeMessage.GetHtmlAttrValuesList, MetadataFlags.None, 60_000UL)
        {
        }
    }

    internal class GetAllHtmlAttributesResponse : RequestRetCodeResponse
    {
        /// <summary>
        /// The JSON key "htmlAttributes" does not match the property name.
        /// GetHtmlAttributesListResponse reads the same key as a plain string list, while here it
        /// is a name-to-value map.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("htmlAttributes")]
        [GeneratorSettings.TypeMapping(CodeGenerator.GenLanguage.Cpp, "std::map<CString, CString>")]
        public Dictionary<string, string> NameToValueAttrMap { get; set; } = new Dictionary<string, string>();
    }
}

#pragma warning restore 1591
