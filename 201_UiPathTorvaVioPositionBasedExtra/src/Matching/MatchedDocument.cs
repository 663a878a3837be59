/*
 * Groups the matched pages of one document and owns them: disposing the document disposes every
 * non-null page, which in turn releases that page's matching outcome.
 */
using System;
using System.Collections.Immutable;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.Matching
{
    internal class MatchedDocument : IDisposable
    {
        public readonly ImmutableArray<MatchedPage> Pages;

        public MatchedDocument(ImmutableArray<MatchedPage> pages)
        {
            // A default (uninitialized) ImmutableArray would throw when enumerated in Dispose, so
            // it is rejected here.
            Check.Condition(!pages.IsDefault, "pages is not initialiezd");
            Pages = pages;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var page in Pages)
                {
                    page?.Dispose();
                }
            }
        }
        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
