/*
 * Asks for the text inside a screen rectangle. The reply returns the full text, a list of words
 * and a list of word rectangles. Like FromPointRequest, the request derives from
 * RequestWithBrowserWindowPosition and sets NeedsPositionData, but it keeps the 60_000 timeout.
 */
#pragma warning disable 1591

namespace UiPath.Code.Shared.BrowserRequests
{
    using UiPath.CodeGenerator.Annotations;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    [GeneratorSettings.CppConstructorValue(nameof(Id), BrowserNative.ENativeMessage.GetTextFromScreenRect)]
    [GeneratorSettings.CppConstructorValue(nameof(MetadataFlags), MetadataFlags.NeedsPositionData)]
    [GeneratorSettings.CppConstructorValue(nameof(Timeout), 60_000UL)]
    internal class GetTextFromRectangleRequest : RequestWithBrowserWindowPosition
    {
        #region Private/Friend constants

        private const BrowserNative.ENativeMessage s_Id = BrowserNative.ENativeMessage.GetTextFromScreenRect;
        private const MetadataFlags s_MetadataFlags = MetadataFlags.NeedsPositionData;
        private const ulong s_Timeout = 60_000UL;

        #endregion

        //
        // Serializable members
        //

        [System.Text.Json.Serialization.JsonPropertyName("bounds")]
        [GeneratorSettings.TypeMapping(CodeGenerator.GenLanguage.TypeScript_Old, "object")]
        public CommonDefines.Bounds Bounds { get; set; }

        /// <summary>
        /// Falls back to a default-constructed Bounds through the one-argument constructor, so both
        /// paths set the id, flags and timeout the same way.
        /// </summary>
        public GetTextFromRectangleRequest()
            : this(new CommonDefines.Bounds())
        {
        }

        /// <summary>
        /// Stores the given Bounds as they are, and nothing here checks their values.
        /// </summary>
        public GetTextFromRectangleRequest(CommonDefines.Bounds bounds)
            : base(BrowserNative.ENativeMessage.GetTextFromScreenRect, MetadataFlags.NeedsPositionData, 60_000UL)
        {
            Bounds = bounds;
        }
    }

    internal class GetTextFromRectangleResponse : RequestRetCodeResponse
    {
        /// <summary>
        /// Defaults to empty, so a reply without a "text" key yields an empty string rather than
        /// null.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("text")]
        public string Text { get; set; } = string.Empty;

        /// <summary>
        /// Starts empty and maps to std::vector&lt;CComBSTR&gt; in C++, while WordsRectangles maps
        /// to object[] for the old TypeScript target.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("words")]
        [GeneratorSettings.TypeMapping(CodeGenerator.GenLanguage.Cpp, "std::vector<CComBSTR>")]
        public List<string> Words { get; set; } = new List<string>();

        [System.Text.Json.Serialization.JsonPropertyName("wordRects")]
        [GeneratorSettings.TypeMapping(CodeGenerator.GenLanguage.TypeScript_Old, "object[]")]
        public List<CommonDefines.Bounds> WordsRectangles { get; set; } = new List<CommonDefines.Bounds>();
    }
}

#pragma warning restore 1591
