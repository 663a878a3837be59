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

        /// <summary>The indication's own id, which its history entry keeps; CreatedOn is when it was made.</summary>
        public string Id { get; init; } = Guid.NewGuid().ToString();
        public DateTime CreatedOn { get; init; } = DateTime.Now;

        /// <summary>Where the indication came from: the copy history (its entry) or the autopilot, else the screen.</summary>
        public bool IsFromHistory { get; set; }
        public string HistoryEntryId { get; set; }
        public bool IsFromAutopilot { get; set; }

        /// <summary>Whether the user drew a region rather than indicating an element.</summary>
        public bool IsRegion { get; set; }

        public UiPath.UIAutomationNext.API.Enums.SingleInputType SingleInputType { get; set; }

        /// <summary>The plain text that was indicated, where there is one.</summary>
        public string Text { get; set; }

        /// <summary>What the classifier said the source is.</summary>
        public ClassifierSourceType ClassifierSourceType { get; set; }

        /// <summary>A file's pages: how many it has and which the user chose; a PDF's content.</summary>
        public int FilePageMaxCount { get; set; }
        public FilePageRange FilePageRange { get; set; }
        public PdfInfo PdfInfo { get; set; }

        /// <summary>The sheet range of an indicated spreadsheet.</summary>
        public SheetRangeAddress ExcelRangeAddress { get; set; }

        /// <summary>The identifiers of the indicated document, loaded once they are needed.</summary>
        public IDocumentIdentifiersContext DocumentIdentifiersContext { get; set; }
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
