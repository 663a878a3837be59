/*
 * Pairs a tokenized page with the page template it was matched against and the outcome of that
 * match, and all three are required. Disposing it releases only the outcome, whose word matches
 * and transformation matrix are disposable; the page and the template are not disposed here.
 */
using System;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.PositionBasedExtraction.OutCome;
using UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.Matching
{
    internal class MatchedPage : IDisposable
    {
        public readonly PageMatchingOutcome Outcome;
        public readonly TokenizedPage Page;
        public readonly PageTemplate PageTemplate;

        public MatchedPage(PageMatchingOutcome outcome, TokenizedPage page, PageTemplate pageTemplate)
        {
            Check.NotNull(outcome, nameof(outcome));
            Check.NotNull(page, nameof(page));
            Check.NotNull(pageTemplate, nameof(pageTemplate));
            Outcome = outcome;
            Page = page;
            PageTemplate = pageTemplate;
        }

        /// <summary>
        /// Overridable so a subclass can release more state; an override must call this base so the
        /// outcome is still released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Outcome?.Dispose();
            }
        }
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
