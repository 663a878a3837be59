/*
 * Digitizes one piece of content into a tokenized document, throttling how many OCR pages run at
 * once. The constructor builds the content tokenizer and holds a lazy enumerator of page tasks.
 * ProcessInternal pulls tasks from it until the running count reaches the degree of parallelism.
 * Pages that are already finished or need no OCR free their slot at once. Each ProcessNextPage
 * call frees one slot and pulls more. When the enumerator runs dry, the completion source is set,
 * and DigitizeAsync awaits every page and hands them to the tokenizer for post-processing and DOM
 * building.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Digitization.OCR;
using UiPath.TorvaVio.Digitization.PDF;
using UiPath.TorvaVio.Digitization.Tokenization;
using UiPath.TorvaVio.Digitization.Tokenization.Data;
using UiPath.TorvaVio.Digitization.Tokenization.HeaderAndFooter;
using UiPath.TorvaVio.Digitization.Tokenization.PlainText;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;
using UiPath.TorvaVio.ImageProcessing;
using UiPath.TorvaVio.OCR;
using UiPath.TorvaVio.OCR.TableDetection;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization
{
    internal partial class DocumentDigitizer : IDisposable
    {
        /// <summary>
        /// Guards _runningTasksCounter, _pageTasks and the enumerator, which both ProcessNextPage
        /// and DigitizeAsync touch.
        /// </summary>
        private readonly object _locker = new object();
        private readonly IOcrEngine _engine;
        private readonly IContentTokenizer _contentTokenizer;
        private readonly List<PageTask<TokenPage>> _pageTasks;
        private readonly Content _content;
        private readonly CancellationToken _cancellationToken;
        /// <summary>
        /// Completed only when the page enumerator has no more items; DigitizeAsync waits on it
        /// before collecting page results.
        /// </summary>
        private readonly TaskCompletionSource<object> _tasksCompletion;
        /// <summary>
        /// Created once in the constructor, so pages are produced lazily as slots free up rather
        /// than all at construction.
        /// </summary>
        private readonly IEnumerator<PageTask<TokenPage>> _pageTasksEnumerator;

        private readonly int _degreeOfParallelism;
        private readonly bool _forceApplyOcr;
        /// <summary>
        /// Pages pulled but not yet released by ProcessNextPage; kept below _degreeOfParallelism.
        /// </summary>
        private int _runningTasksCounter;
        private bool _isDisposed;

        public DocumentDigitizer(Content content, IOcrEngine engine, int degreeOfParallelism, bool forceApplyOcr, CancellationToken token)
        {
            Check.NotNull(content, nameof(content));
            Check.NotNull(engine, nameof(engine));

            _engine = engine;
            _content = content;
            _degreeOfParallelism = degreeOfParallelism;
            _forceApplyOcr = forceApplyOcr;
            _cancellationToken = token;

            _pageTasks = new List<PageTask<TokenPage>>();
            _tasksCompletion = new TaskCompletionSource<object>();
            _contentTokenizer = CreateContentTokenizer();
            // GetTokenPages projects lazily, so no page task is wrapped until MoveNext reaches it.
            _pageTasksEnumerator = _contentTokenizer.GetTokenPages(_content, token).GetEnumerator();
        }

        /// <summary>
        /// PDF, image and plain text content; the PDF tokenizer hands pages that need OCR to the OCR
        /// tokenizer, and both find tables with the same OCR table detector.
        /// </summary>
        private IContentTokenizer CreateContentTokenizer()
        {
            // One detector instance is shared so OCR and PDF table analysis detect tables the same
            // way.
            var tableDetector = new OcrTableDetector();
            var ocrTokenizer = new OcrTokenizer(_engine, tableDetector);
            var tokenizers = new ITokenizer[]
            {
                new PdfTokenizer(ocrTokenizer, new OcrTableAnalyzer(tableDetector), _forceApplyOcr),
                ocrTokenizer,
                new PlainTextTokenizer(),
            };
            // HeaderAndFooterProcessor runs on the assembled document after every page has been
            // tokenized.
            return new ContentTokenizer(tokenizers, new IPostProcessor[] { new HeaderAndFooterProcessor() });
        }

        public async Task<TokenizedDocument> DigitizeAsync()
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException("Digitizer is disposed");
            }

            // Fills the first slots before waiting. With parallelism 2 and three pending OCR
            // pages, pages 1 and 2 are pulled here, and the wait below lasts until ProcessNextPage
            // has been called twice: once to pull page 3 and once to find the enumerator empty.
            ProcessInternal();
            _cancellationToken.ThrowIfCancellationRequested();
            await _tasksCompletion.Task.ConfigureAwait(false);

            // All page tasks are known once the completion source is set; their results keep
            // enumeration order.
            var pages = await Task.WhenAll(_pageTasks.Select(pt => pt.Task)).ConfigureAwait(false);
            return await _contentTokenizer
                .TokenizeAsync(pages.ToImmutableArray(), _content, _cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Releases one slot and pulls further pages; each finished OCR page is expected to lead to
        /// one call.
        /// </summary>
        public void ProcessNextPage()
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException("Digitizer is disposed");
            }

            lock (_locker)
            {
                // The decrement is skipped when no page has been pulled yet, so an early call
                // cannot drive the counter negative.
                if (_pageTasks.Any())
                {
                    _runningTasksCounter--;
                }
            }

            ProcessInternal();
        }

        private void ProcessInternal()
        {
            lock (_locker)
            {
                // The IsCompleted check stops further MoveNext calls once the enumerator has
                // already been found empty.
                while (!_tasksCompletion.Task.IsCompleted && _runningTasksCounter < _degreeOfParallelism)
                {
                    if (_pageTasksEnumerator.MoveNext())
                    {
                        _runningTasksCounter++;
                        _pageTasks.Add(_pageTasksEnumerator.Current);

                        // The nested ProcessNextPage runs under the same lock, which is reentrant
                        // on one thread, and releases the slot just taken, so only pending OCR
                        // pages hold a slot.
                        if (_pageTasksEnumerator.Current.Task.IsCompleted || !_pageTasksEnumerator.Current.NeedsOcr)
                        {
                            // Skip running Ocr Task;
                            ProcessNextPage();
                        }
                    }
                    else
                    {
                        // Setting the result while holding the lock means it is set at most once,
                        // because the loop condition rechecks IsCompleted.
                        _tasksCompletion.SetResult(null);
                        return;
                    }
                }
            }
        }

        public void Dispose()
        {
            // A second Dispose is a no-op, so the enumerator is disposed at most once.
            if (!_isDisposed)
            {
                Dispose(true);
            }
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                _pageTasksEnumerator?.Dispose();
                _isDisposed = true;
            }
        }
    }
}
