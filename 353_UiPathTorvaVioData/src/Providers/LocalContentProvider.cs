/*
 * Stores and loads a document's content as files on disk, each in a folder under the root path
 * named after the document id, with file names built from the id, the content role and an
 * extension. Readers go through Load, which resolves the path and reads the file into a Content,
 * then deserialize JSON and, for the DOM and results, map the contract types to internal ones.
 * Writers serialize into a memory stream, rewind it and hand it to Store, which creates the folder
 * and overwrites the file. GetOriginal and HasOptimizedPdf decide whether an optimized PDF
 * replaces the original.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using UiPath.TorvaVio.Data.Contracts;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.TorvaVio.Utils;

using DomDoc = UiPath.DocumentProcessing.Contracts.Dom.Document;
using ExtractionResult = UiPath.DocumentProcessing.Contracts.Results.ExtractionResult;
using ClassificationResult = UiPath.DocumentProcessing.Contracts.Classification.ClassifierResult;
using ExceptionReport = UiPath.DocumentUnderstanding.Contracts.Exception.ExceptionReport;

namespace UiPath.TorvaVio.Data.Providers
{
    // A simple content provider that gets its peripheral data from files on the disk.
    //
    internal class LocalContentProvider : IContentProvider
    {
        /// <summary>
        /// Base folder; every document gets the subfolder rootPath/documentId.
        /// </summary>
        private readonly string _rootPath;

        public LocalContentProvider(string rootPath)
        {
            Check.NotEmpty(rootPath, nameof(rootPath));

            _rootPath = rootPath;

            Trace.TraceInformation("Root Path " + _rootPath);
        }

        public async Task<TokenizedDocument> GetDom(OperationContext context)
        {
            var content = await Load(context, ContentRole.SimpleDom, "json").ConfigureAwait(false);
            // A null Content from Load is passed on as a null result.
            if (content == null) return null;

            using (var contentStream = content.GetStream())
            {
                var domDoc = SerializationUtils.Deserialize<DomDoc>(contentStream);
                // The contract DOM is mapped to the internal TokenizedDocument used by the
                // extraction code.
                var tokenizedDoc = DocumentMapper.Map(domDoc);
                return tokenizedDoc;
            }
        }

        public async Task<ExtractedData> GetResults(OperationContext context)
        {
            var content = await Load(context, ContentRole.Results, "json").ConfigureAwait(false);
            if (content == null) return null;

            using (var contentStream = content.GetStream())
            {
                var extractionResult = SerializationUtils.Deserialize<ExtractionResult>(contentStream);
                // ResultsMapper turns the contract result into ExtractedData; StoreResults goes
                // the other way with LogicalDocumentMapper.
                var extractedData = ResultsMapper.Map(extractionResult);
                return extractedData;
            }
        }

        public async Task<ClassificationResult> GetClassifierResults(OperationContext context)
        {
            var content = await Load(context, ContentRole.ClassifierResults, "json").ConfigureAwait(false);
            if (content == null) return null;

            using (var contentStream = content.GetStream())
            {
                return SerializationUtils.Deserialize<ClassificationResult>(contentStream);
            }
        }

        public async Task<ExceptionReport> GetExceptionReport(OperationContext context)
        {
            var content = await Load(context, ContentRole.ExceptionReport, "json").ConfigureAwait(false);
            if (content == null) return null;

            using (var contentStream = content.GetStream())
            {
                return SerializationUtils.Deserialize<ExceptionReport>(contentStream);
            }
        }

        public async Task<string> GetCustomSerializedData(OperationContext context)
        {
            var content = await Load(context, ContentRole.CustomSerializedData, "json").ConfigureAwait(false);
            if (content == null) return null;

            using (var contentStream = content.GetStream())
            using (var reader = new StreamReader(contentStream))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// OptimizedPdf is looked up with a null extension, so any extension matches in Load, while
        /// HasOptimizedPdf only checks the .pdf file.
        /// </summary>
        public Task<Content> GetOriginal(OperationContext context)
        {
            return HasOptimizedPdf(context)
                ? Load(context, ContentRole.OptimizedPdf, null)
                : Load(context, ContentRole.Original, null);
        }

        public async Task<string> GetText(OperationContext context)
        {
            // Text is kept as a .txt file and read whole into one string.
            var content = await Load(context, ContentRole.Text, "txt").ConfigureAwait(false);
            if (content == null) return null;

            using (var contentStream = content.GetStream())
            using (var reader = new StreamReader(contentStream))
            {
                return reader.ReadToEnd();
            }
        }

        public async Task StoreResults(ExtractedData data, OperationContext context)
        {
            using (var ms = new MemoryStream())
            {
                // Results are stored in the contract format, so GetResults can read them back
                // through ResultsMapper.
                var extractionResult = LogicalDocumentMapper.Map(data);
                SerializationUtils.Serialize(ms, extractionResult);
                // Rewinds after writing, otherwise CopyToAsync in Store would start at the end and
                // write an empty file.
                ms.Seek(0, SeekOrigin.Begin);

                // Store overwrites any earlier results file for the same document id.
                await Store(ms, context.DocumentId, ContentRole.Results, "json").ConfigureAwait(false);
            }
        }

        public async Task StoreClassifierResults(ClassificationResult data, OperationContext context)
        {
            using (var ms = new MemoryStream())
            {
                SerializationUtils.Serialize(ms, data);
                ms.Seek(0, SeekOrigin.Begin);

                await Store(ms, context.DocumentId, ContentRole.ClassifierResults, "json").ConfigureAwait(false);
            }
        }

        public async Task StoreExceptionReport(ExceptionReport exceptionReport, OperationContext context)
        {
            using (var ms = new MemoryStream())
            {
                SerializationUtils.Serialize(ms, exceptionReport);
                ms.Seek(0, SeekOrigin.Begin);
                await Store(ms, context.DocumentId, ContentRole.ExceptionReport, "json").ConfigureAwait(false);
            }
        }

        public async Task StoreOptimizedPdf(Content content, OperationContext context)
        {
            // The content's stream is disposed here after copying.
            using (var stream = content.GetStream())
            {
                await Store(stream, context.DocumentId, ContentRole.OptimizedPdf, "pdf").ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Checks the file named documentId.OptimizedPdf.pdf, the name StoreOptimizedPdf writes.
        /// </summary>
        public bool HasOptimizedPdf(OperationContext context)
        {
            return File.Exists(GetPath(context.DocumentId, ContentRole.OptimizedPdf, "pdf"));
        }

        public async Task StoreCustomSerializedData(string data, OperationContext context)
        {
            using (var ms = new MemoryStream())
            using (var writer = new StreamWriter(ms))
            {
                await writer.WriteAsync(data);
                // The StreamWriter buffers text, so it must be flushed before rewinding or the
                // memory stream may still be short or empty.
                await writer.FlushAsync();
                ms.Seek(0, SeekOrigin.Begin);

                await Store(ms, context.DocumentId, ContentRole.CustomSerializedData, "json").ConfigureAwait(false);
            }
        }

        private async Task Store(Stream content, string contentId, ContentRole contentRole, string extension)
        {
            var path = GetPath(contentId, contentRole, extension);

            // Creates the document folder if needed; an existing folder is left as is.
            Directory.CreateDirectory(GetStorageFolder(contentId));
            using (var contentStream = File.OpenWrite(path))
            {
                // File.OpenWrite does not truncate an existing file, so without this a shorter new
                // content would leave old bytes at the end.
                contentStream.SetLength(0);
                await content.CopyToAsync(contentStream).ConfigureAwait(false);
            }
        }

        private async Task<Content> Load(OperationContext context, ContentRole contentRole, string extension)
        {
            var path = GetPath(context.DocumentId, contentRole, extension);
            // Only the wildcard lookup in GetPath can yield null.
            if (path == null) return null;

            return await Content.GetContentFromDiskAsync(context, path).ConfigureAwait(false);
        }

        private string GetPath(string contentId, ContentRole contentRole, string extension)
        {
            string storageFolder = GetStorageFolder(contentId);

            // With no extension the file is found by the pattern documentId.role.*;
            // SingleOrDefault gives null for no match and throws if several files match, and
            // EnumerateFiles throws if the document folder does not exist.
            if (extension == null)
            {
                // This is Original, whose name gets a completely random .extension from its uploaded name
                return Directory.EnumerateFiles(storageFolder, $"{contentId}.{contentRole}.*").SingleOrDefault();
            }

            // Example: id abc with extension json gives rootPath/abc/abc.{role}.json, with the
            // role's string form in the middle.
            return Path.Combine(storageFolder, $"{contentId}.{contentRole}.{extension}");
        }

        private string GetStorageFolder(string contentId)
        {
            return Path.Combine(_rootPath, contentId);
        }
    }
}
