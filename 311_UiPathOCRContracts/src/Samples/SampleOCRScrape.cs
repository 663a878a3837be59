using System.Collections.Generic;
using UiPath.OCR.Contracts.Activities;
using UiPath.OCR.Contracts.Scrape;

namespace UiPath.OCR.Contracts.Samples;

/// <summary>
/// Scrape engine over the sample activity: the sample control's input, language and words choice
/// become the activity's arguments.
/// </summary>
internal class SampleOCRScrape : OCRScrapeBase
{
    private SampleScrapeControl _scrapeControl;

    public SampleOCRScrape(IOCRActivity ocrEngineActivity, ScrapeEngineUsages usage)
        : base(ocrEngineActivity)
    {
        Usage = usage;
    }

    public override ScrapeEngineUsages Usage { get; }

    public override ScrapeControlBase GetScrapeControl()
    {
        return _scrapeControl ??= new SampleScrapeControl { Usage = Usage };
    }

    /// <summary>
    /// Before the control is shown there is no input, so CustomInput is null.
    /// </summary>
    public override Dictionary<string, object> GetScrapeArguments()
    {
        return new Dictionary<string, object>
        {
            ["CustomInput"] = _scrapeControl?.SampleInput,
            ["Language"] = _scrapeControl?.OcrLanguage,
            ["ExtractWords"] = _scrapeControl?.ExtractWordsInfo ?? false,
        };
    }
}
