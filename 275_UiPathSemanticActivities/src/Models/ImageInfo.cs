using System.Drawing;

namespace UiPath.Semantic.Activities.Models
{
    internal record ImageInfo
    {
        /// <summary>
        /// The size is stored beside the encoded image so callers need not decode it.
        /// </summary>
        public string Base64 { get; init; }
        public Size Size { get; init; }

        /// <summary>How much the image was scaled from its file's page (1: not scaled).</summary>
        public double ScaleFactor { get; init; } = 1;
    }
}
