/*
 * A PDF as Base64 text, with its page count and page sizes.
 */
using System.Drawing;

namespace UiPath.Semantic.Activities.Models
{
    internal record PdfInfo
    {
        public string Base64 { get; set; }

        public int PageCount { get; set; }

        public Size[] PageSizes { get; set; }
    }
}
