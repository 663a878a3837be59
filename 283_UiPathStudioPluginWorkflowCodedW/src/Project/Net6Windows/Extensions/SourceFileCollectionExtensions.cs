using ActiproSoftware.Text;
using ActiproSoftware.Text.Implementation;
using ActiproSoftware.Text.Languages.DotNet.Reflection;
using ActiproSoftware.Text.Parsing;
using ActiproSoftware.Text.Parsing.Implementation;
using Polly;
using Polly.Retry;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.CodedWorkflows.Project.Net6Windows.Extensions
{
    internal static class SourceFileCollectionExtensions
    {
        /// <summary>
        /// This is an exponent of two, not a delay. Retry n waits 2^(6+n) ms: 128, 256, 512, 1024,
        /// then 2048 ms, about 4 s in total.
        /// </summary>
        private const int RetryInitialStep = 6; // 64ms

        /// <summary>
        /// Retries on any exception, five times with 5 ms between attempts. The sixth failure
        /// propagates out of Parallel.ForEach as part of an AggregateException.
        /// </summary>
        private static readonly RetryPolicy FileReadRetry = Policy.Handle<Exception>().WaitAndRetry(5, i => TimeSpan.FromMilliseconds(5));
        /// <summary>
        /// Only IOException is retried, for example a file briefly locked by another writer. Other
        /// exceptions surface on the first attempt.
        /// </summary>
        private static readonly Policy ExponentialBackOffRetryPolicy = Policy.Handle<IOException>()
                                                                              .WaitAndRetry(
                                                                                  retryCount: 5,
                                                                                  sleepDurationProvider: retryAttempt => TimeSpan.FromMilliseconds(Math.Pow(2, RetryInitialStep + retryAttempt)));

        /// <summary>
        /// Queues a source file for parsing with a low priority specifying a file from disk using the specified path and <see cref="ISyntaxLanguage"/>. When the parse completes, the file result is available for this source file, which owns the file, during the parse.
        /// It has a built-in exponential back off retry in case of errors
        /// </summary>
        /// <param name="sourceFiles">the extended source file collection</param>
        /// <param name="syntaxLanguage">C# syntax language</param>
        /// <param name="path">the file path</param>
        internal static void QueueFileWithRetry(this ISourceFileCollection sourceFiles,
                                       ISyntaxLanguage syntaxLanguage,
                                       string path)
        {
            ExponentialBackOffRetryPolicy.Execute(() =>
            {
                // Files already in the collection are skipped. CodedWorkflow.cs is queued again
                // even when present, so its contents are always re-parsed.
                if (!sourceFiles.Contains(path) || "CodedWorkflow.cs" == Path.GetFileName(path))
                {
                    sourceFiles.QueueFile(syntaxLanguage, path);
                }
            });
        }

        internal static void QueueFilesInParallel(this ISourceFileCollection sourceFiles,
                               ISyntaxLanguage syntaxLanguage,
                               IList<string> files)
        {
            // read all documents in parallel to speed up the process at startup
            Parallel.ForEach(files, (file) =>
            {
                // read the current cs file
                var documentText = FileReadRetry.Execute(() => File.ReadAllText(file));
                // Each file gets its own in-memory document, so parallel iterations share no text
                // buffers.
                var document = new CodeDocument();
                document.SetText(documentText);
                var reader = document.CurrentSnapshot.GetReader(0).BufferReader;

                // queue the parsing request
                var request = new ParseRequest(file, reader, syntaxLanguage, (IParseTarget)sourceFiles);
                // This value is applied to every startup request. The summary on
                // QueueFileWithRetry describes its own queueing as low priority.
                request.Priority = 300;
                // The snapshot is attached alongside the reader, so the parse result refers to the
                // exact text that was read.
                request.Snapshot = document.CurrentSnapshot;
                // If no ambient dispatcher is registered, the request is silently dropped and the
                // file is never parsed.
                AmbientParseRequestDispatcherProvider.Dispatcher?.QueueRequest(request);
            });
        }
    }
}
