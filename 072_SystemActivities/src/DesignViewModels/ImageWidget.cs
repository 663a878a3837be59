/*
 * Image widget whose metadata records its display mode under the Mode key.
 */
using System.Diagnostics.CodeAnalysis;

namespace System.Activities.DesignViewModels
{
    [ExcludeFromCodeCoverage]
    public sealed class ImageWidget : DefaultWidget
    {
        private ImageWidget(Mode mode)
        {
            Type = "Image";
            // The mode is stored lowercased, so External becomes "external".
            Metadata[ModeMetadataKey] = mode.ToString().ToLower();
        }

        /// <summary>
        /// Each access builds a new instance, so callers never share metadata.
        /// </summary>
        public static ImageWidget External => new ImageWidget(Mode.External);
        public static ImageWidget Inline => new ImageWidget(Mode.Inline);

        public enum Mode
        {
            Inline,
            External,
        }

        public static readonly string ModeMetadataKey = "Mode";
    }
}
