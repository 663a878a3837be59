using System.Drawing;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Models
{
    /// <summary>
    /// Data gathered from an indicated element or file: the file, page and node, plus unscaled and
    /// scaled snapshots of the image.
    /// </summary>
    internal interface IIndicatedData
    {
        /// <summary>
        /// Indicated file path (Data Extraction Scope)
        /// </summary>
        string FilePath { get; }

        /// <summary>
        /// Indicated file page index (from Data Extraction Scope)
        /// </summary>
        int FilePageIndex { get; }

        /// <summary>
        /// Indicated element (from Semantic designer)
        /// </summary>
        IUiNodeX Node { get; }

        /// <summary>
        /// Element snapshot Base64 format (GZIP compression)
        /// </summary>
        string ImageBase64 { get; }

        /// <summary>
        /// Scale factor (Given a point/area, orientate it to scaled ImageBase64)
        /// </summary>
        float ImageScale { get; }

        /// <summary>
        /// Element snapshot Base64 format (GZIP compression) - Scaled
        /// </summary>
        string ImageScaledBase64 { get; }

        /// <summary>
        /// Size of image Base64
        /// </summary>
        Size ImageSize { get; }
    }
}
