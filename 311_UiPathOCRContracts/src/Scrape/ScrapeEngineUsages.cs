/*
 * Declares combinable flags naming where a scrape engine is used.
 */
using System;
using UiPath.OCR.Contracts.DataContracts;

namespace UiPath.OCR.Contracts.Scrape 
{
    [Flags]
    public enum ScrapeEngineUsages
    {
        Unknown = 0,
        Screen = 1,
        Document = 2,
        MachineLearning = 4
    }
}
