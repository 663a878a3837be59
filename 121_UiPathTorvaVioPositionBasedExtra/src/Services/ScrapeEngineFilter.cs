/*
 * Exposes the document-usage scrape engines of one ScrapeEngineProvider, choosing a default engine
 * by priority and looking engines up by name.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.OCR.Contracts;
using UiPath.OCR.Contracts.Scrape;

namespace UiPath.TorvaVio.PositionBasedExtraction.TemplateManager.Services
{
    internal class ScrapeEngineFilter : IScrapeEngineFilter
    {
        private readonly ScrapeEngineProvider _ocrEngineProvider = new ScrapeEngineProvider(ScrapeEngineUsages.Document);

        public ScrapeEngineFilter()
        {
        }

        /// <summary>
        /// The engine with the lowest Priority value wins; the result is null when the provider has
        /// no engines.
        /// </summary>
        public string DefaultDocumentEngine => _ocrEngineProvider.ScrapeEngines.OrderBy(e => e.Priority).FirstOrDefault()?.Name;

        public IReadOnlyCollection<ScrapeEngineBase> DocumentEngines => _ocrEngineProvider.ScrapeEngines;

        /// <summary>
        /// Names must match exactly, including case; returns null when none match, and
        /// SingleOrDefault throws if two engines share the name.
        /// </summary>
        public ScrapeEngineBase GetEngineByName(string name) => _ocrEngineProvider.ScrapeEngines.SingleOrDefault(e => e.Name == name);
    }
}
