/*
 * Defines template search sessions that yield results in batches. IAsyncBatchEnumerator yields one
 * batch per call to EnumerateNextBatch and reports through CanContinue whether more can follow.
 * ITemplateSearchSession adds a lookup of versions by template id. IRootTemplateSearchSession
 * offers the same operations without cancellation tokens and instead has its own Cancel and
 * IsCancellationRequested.
 */
using System.Collections.Generic;
using System.Threading;
using UiPath.Studio.App.Validation;

namespace UiPath.Studio.Shell.Templates.Search.Interfaces
{
    internal interface IAsyncBatchEnumerator<T>
    {
        bool CanContinue { get; }
        IAsyncEnumerable<T> EnumerateNextBatch(CancellationToken ct);
    }

    internal interface ITemplateSearchSession : IAsyncBatchEnumerator<ITemplateSearchResult>
    {
        IAsyncEnumerable<ITemplateSearchResult> GetVersions(string templateId, CancellationToken ct);
    }

    internal interface IRootTemplateSearchSession
    {
        public IAsyncEnumerable<ITemplateSearchResult> EnumerateNextBatch();
        public IAsyncEnumerable<ITemplateSearchResult> GetVersions(string templateId);
        public bool CanContinue { get; }
        public bool IsCancellationRequested { get; }
        public void Cancel();
    }
}
