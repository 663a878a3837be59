/*
 * Tokenizes content whose type is exactly "text/plain" by handing its text to PlainTextReader. The
 * stream entry point reads the content as UTF-8, builds every page at once and wraps each page in
 * an already completed task. TokenizeSync does the same for an in-memory string and returns the
 * pages directly.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.Tables;
using UiPath.TorvaVio.Digitization.Tokenization.Data;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;

namespace UiPath.TorvaVio.Digitization.Tokenization.PlainText
{
    internal sealed class PlainTextTokenizer : ITokenizer
    {
        /// <summary>
        /// Plain ordinal equality, so a value with parameters such as a charset, or with other
        /// casing, is not accepted.
        /// </summary>
        public bool CanProcess(string contentType) => contentType == "text/plain";

        #region Async
        public IEnumerable<PageTask<RawPage>> Tokenize(string correlationId, TorvaVio.Data.Content content, CancellationToken token)
        {
            // Detects a byte order mark and leaves the content stream open when the reader is
            // disposed, since the last argument is leaveOpen.
            using (var stream = new StreamReader(content.GetStream(), Encoding.UTF8, true, 1024, true))
            {
                var rawPages = Tokenize(stream);
                // All pages are built before the reader is disposed, and each task is already
                // complete when returned.
                return ImmutableArray.CreateRange(rawPages, rawPage => new PageTask<RawPage>(Task.FromResult(rawPage)));
            }
        }
        #endregion

        #region Sync
        public static ImmutableArray<RawPage> TokenizeSync(string text)
        {
            using (var stream = new StringReader(text))
            {
                return Tokenize(stream);
            }
        }

        private static ImmutableArray<RawPage> Tokenize(TextReader reader)
        {
            var plainTextReader = new PlainTextReader(reader);

            return plainTextReader.Tokenize();
        }
        #endregion
    }
}
