using UiPath.OCR.Contracts.Scrape;

namespace UiPath.TorvaVio.WPF.Controls.Models
{
    /// <summary>
    /// The OCR engine chosen for training, and whether OCR is applied to every page even where the
    /// document has its own text.
    /// </summary>
    public class OcrSelectionResult
    {
        public ScrapeEngineBase ScrapeEngine { get; set; }

        public bool ForceApplyOCR { get; set; }
    }
}
