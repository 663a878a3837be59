/*
 * Defines access to the available scrape engines: the full collection, the name of the default
 * one, and lookup of a single engine by its name.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UiPath.OCR.Contracts.Scrape;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public interface IScrapeEngineFilter
    {
        string DefaultDocumentEngine { get; }
        IReadOnlyCollection<ScrapeEngineBase> DocumentEngines { get; }

        ScrapeEngineBase GetEngineByName(string name);
    }
}
