using System.IO;
using System.Diagnostics;
using System.Drawing;
using UiPath.Semantic.Activities.Enums;
using UiPath.UIAutomationNext.Enums;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Models
{
    internal class IndicateElementData : IIndicatedData
    {
        public IUiNodeX Node { get; set; }
        public Rectangle ImageArea { get; set; }

        public string ImageBase64 { get; set; }

        /// <summary>
        /// Derived from ImageArea, so changing the area changes the reported size.
        /// </summary>
        public Size ImageSize => ImageArea.Size;

        public float ImageScale { get; init; }

        public string ImageScaledBase64 { get; init; }
        public string Application { get; set; }
        public string Title { get; set; }
        public NBrowserType BrowserType { get; set; }
        public string Url { get; set; }
        public Schema ExtractedSchema { get; set; }
        public DetectionType InferredDetectionType { get; set; }

        public string FilePath { get; set; }

        public int FilePageIndex { get; set; }
        public bool IsTextBox { get; set; }
        /// <summary>
        /// Returns the extension without its dot, e.g. "report.pdf" gives "pdf". Returns null for a
        /// blank path or no extension.
        /// </summary>
        public string GetFileType()
        {
            if (string.IsNullOrWhiteSpace(FilePath))
                return null;

            // Any exception is traced and returned as null rather than thrown.
            try
            {
                var extension = Path.GetExtension(FilePath);
                if (extension != null && extension.StartsWith("."))
                    return extension[1..];

                if (string.IsNullOrWhiteSpace(extension))
                    return null;

                return extension;
            }
            catch (Exception ex)
            {
                ex.Trace(TraceEventType.Error);
                return null;
            }
        }
    }
}
