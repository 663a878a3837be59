/*
 * Asks for the HTML element at a screen point, and the reply gives its custom id, its four edges
 * and two int flags. The request derives from RequestWithBrowserWindowPosition and sets
 * NeedsPositionData, unlike the focus request.
 */
#pragma warning disable 1591

namespace UiPath.Code.Shared.BrowserRequests
{
    using UiPath.CodeGenerator.Annotations;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// The timeout is 5_000, a twelfth of the 60_000 that most requests in this folder pass.
    /// </summary>
    [GeneratorSettings.CppConstructorValue(nameof(Id), BrowserNative.ENativeMessage.GetHtmlFromPoint)]
    [GeneratorSettings.CppConstructorValue(nameof(MetadataFlags), MetadataFlags.NeedsPositionData)]
    [GeneratorSettings.CppConstructorValue(nameof(Timeout), 5_000UL)]
    internal class FromPointRequest : RequestWithBrowserWindowPosition
    {
        #region Private/Friend constants

        private const BrowserNative.ENativeMessage s_Id = BrowserNative.ENativeMessage.GetHtmlFromPoint;
        private const MetadataFlags s_MetadataFlags = MetadataFlags.NeedsPositionData;
        private const ulong s_Timeout = 5_000UL;

        #endregion

        //
        // Serializable members
        //

        [System.Text.Json.Serialization.JsonPropertyName("screenX")]
        public int ScreenX { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("screenY")]
        public int ScreenY { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("elementPurpose")]
        public InteropDefines.ElementPurpose ElementPurpose { get; set; }

        /// <summary>
        /// Defaults to point (0, 0) with UI_PURPOSE_DEFAULT, going through the three-argument
        /// constructor so the id, flags and timeout are still set.
        /// </summary>
        public FromPointRequest()
            : this(0, 0, InteropDefines.ElementPurpose.UI_PURPOSE_DEFAULT)
        {
        }

        public FromPointRequest(int screenX, int screenY, InteropDefines.ElementPurpose purpose)
            : base(BrowserNative.ENativeMessage.GetHtmlFromPoint, MetadataFlags.NeedsPositionData, 5_000UL)
        {
            ScreenX = screenX;
            ScreenY = screenY;
            ElementPurpose = purpose;
        }
    }

    internal class FromPointResponse : RequestRetCodeResponse
    {
        /// <summary>
        /// Sent as an int rather than a bool, unlike BringIntoViewResult in
        /// IsHtmlElementValidResponse. isBrowserSettingsUrl works the same way.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("isPointOutOfBounds")]
        public int IsPointOutOfBounds { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("isBrowserSettingsUrl")]
        public int IsBrowserSettingsUrl { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("customId")]
        public string CustomId { get; set; } = string.Empty;

        /// <summary>
        /// The edges arrive as four separate ints keyed left, right, bottom and top.
        /// System.Text.Json does not depend on the order of keys in the reply.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("left")]
        public int Left { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("right")]
        public int Right { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("bottom")]
        public int Bottom { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("top")]
        public int Top { get; set; }
    }
}

#pragma warning restore 1591
