/*
 * Describes the font name, size, style and rotation that apply to tokens. Instances are immutable,
 * and TokenContextCache hands out one shared instance per distinct combination.
 */
using Newtonsoft.Json;

using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data.DocumentModel;

namespace UiPath.TorvaVio.Digitization.Tokenization.Raw
{
    internal sealed class TokenContext
    {
        /// <summary>
        /// None uses the empty name and a size of -1 as markers for unknown font data.
        /// </summary>
        public const string NoFontName = "";

        public const int NoFontSize = -1;

        public static readonly TokenContext None =
            new TokenContext(
                fontSize: NoFontSize,
                fontName: NoFontName,
                fontStyle: FontStyle.None,
                rotation: Rotation.None);

        public readonly string FontName;

        public readonly float FontSize;

        public readonly FontStyle FontStyle;

        public readonly Rotation Rotation;

        /// <summary>
        /// Only Rotation.None counts as horizontal, so every other rotation value gives false.
        /// </summary>
        public bool IsHorizontal => this.Rotation == Rotation.None;

        [JsonConstructor]
        public TokenContext(float fontSize, string fontName, FontStyle fontStyle, Rotation rotation)
        {
            this.FontSize = fontSize;
            this.FontName = fontName;
            this.FontStyle = fontStyle;
            this.Rotation = rotation;
        }
    }
}
