/*
 * Narrows a multi-page document to a page range so extraction can run on just that slice, then
 * shifts result positions between slice and full-document coordinates. Create validates the range
 * and deep-copies the DOM. It rebases the text index of every page, section, word group and word,
 * cuts the matching text, and writes the selected PDF or TIFF pages to a temporary file through an
 * IFileStorage. The text and page offsets kept from Create drive both mapping methods, which move
 * references in opposite directions. Disposing deletes the temporary file, so the handler must
 * outlive any use of NewOriginalFilePath.
 */
using System;
using System.IO;
using System.Linq;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Results;
using UiPath.TorvaVio.PDF;
using UiPath.TorvaVio.Utils;

namespace UiPath.IntelligentOCR.Activities.DataExtraction
{
    internal class DocumentBoundsHandler: IDisposable
    {
        /// <summary>
        /// Text index in the original document where the first selected page starts; it is
        /// subtracted from DOM positions and added to or removed from result references.
        /// </summary>
        private readonly int _indexOffset;
        /// <summary>
        /// Index of the first selected page in the original document.
        /// </summary>
        private readonly int _pageOffset;
        /// <summary>
        /// Writes the temporary page file during Create and deletes it in Dispose.
        /// </summary>
        private readonly IFileStorage _storage;
        private bool _disposed;
        
        public ResultsDocumentBounds NewBounds { get; }
        public Document NewDom { get; }
        public string NewText { get; }
        public string NewOriginalFilePath { get; }

        private DocumentBoundsHandler(
            ResultsDocumentBounds newBounds,
            Document newDom,
            string newText,
            string newOriginalFilePath,
            int indexOffset,
            int pageOffset,
            IFileStorage storage)
        {
            Check.NotNull(newBounds, nameof(newBounds));
            Check.NotNull(newDom, nameof(newDom));
            Check.NotNull(newText, nameof(newText));
            Check.NotNull(newOriginalFilePath, nameof(newOriginalFilePath));
            Check.Positive(indexOffset, nameof(indexOffset));
            Check.Positive(pageOffset, nameof(pageOffset));
            Check.NotNull(storage, nameof(storage));
            NewBounds = newBounds;
            NewDom = newDom;
            NewText = newText;
            NewOriginalFilePath = newOriginalFilePath;
            _indexOffset = indexOffset;
            _pageOffset = pageOffset;
            _storage = storage;
        }
        
        /// <summary>
        /// Public entry point that stores the temporary page file on the real file system, naming
        /// it with the given prefix.
        /// </summary>
        public static DocumentBoundsHandler Create(
            ResultsDocumentBounds bounds, 
            Document dom, 
            string text, 
            string originalFilePath,
            string tempFileNamePrefix)
        {
            return Create(bounds, dom, text, originalFilePath, new FileStorageImplementation(tempFileNamePrefix));
        }
        
        internal static DocumentBoundsHandler Create(
            ResultsDocumentBounds bounds, 
            Document dom, 
            string text, 
            string originalFilePath,
            IFileStorage storage)
        {
            // Returns null when the bounds already cover the whole document, so callers must
            // handle a null handler and keep using the original inputs.
            if(!ShouldMap(bounds, dom))
            {
                return null;
            }

            // The range must start at or after page 0, hold at least one page and end within the
            // DOM; for a 10-page DOM, StartPage 8 with PageCount 3 fails because 8 + 3 > 10.
            if (bounds.StartPage < 0 || bounds.PageCount <= 0 || bounds.StartPage + bounds.PageCount > dom.Pages.Length)
            {
                throw new ArgumentException("Invalid document bounds");
            }

            // The first selected page's IndexInText becomes the shift applied to every text
            // position.
            var indexOffset = dom.Pages[bounds.StartPage].IndexInText;
            var pageOffset = bounds.StartPage;
            
            // The DOM is mapped first because its content type picks the file format and its
            // recomputed Length sizes the text cut.
            var newDom = MapDomToBounds(dom, bounds, indexOffset);
            var newFilePath = MapFileToBounds(originalFilePath, newDom.ContentType, bounds, storage);
            // Throws if the original text is shorter than indexOffset plus the slice length.
            var newText = text.Substring(indexOffset, newDom.Length);
            var newBounds = new ResultsDocumentBounds(newDom.Pages.Length, newDom.Length);
            
            return new DocumentBoundsHandler(newBounds, newDom, newText, newFilePath, indexOffset, pageOffset, storage);
        }

        /// <summary>
        /// True unless the bounds start at page 0 and span every page; for example, StartPage 0
        /// with PageCount 5 on a 5-page DOM needs no mapping.
        /// </summary>
        public static bool ShouldMap(ResultsDocumentBounds bounds, Document dom)
        {
            return bounds.StartPage != 0 || bounds.PageCount != dom.Pages.Length;
        }
        
        public void MapBoundsToExtractionResult(ExtractionResult extractionResult)
        {
            // Zero offsets would leave every position unchanged, so the walk is skipped.
            if (_indexOffset == 0 && _pageOffset == 0)
            {
                return;
            }

            // Subtracts the offsets from the result document's bounds and, through negated
            // offsets, from every field reference and token; MapResultsToOriginalDocument applies
            // the same offsets with the opposite sign.
            extractionResult.ResultsDocument.Bounds.TextStartIndex -= _indexOffset;
            extractionResult.ResultsDocument.Bounds.StartPage -= _pageOffset;
            
            MapBoundsToResults(extractionResult.ResultsDocument.Fields, -1 * _indexOffset, -1 * _pageOffset);
        }
        
        public void MapResultsToOriginalDocument(ResultsDataPoint[] mergedResults)
        {
            if (_indexOffset == 0 && _pageOffset == 0)
            {
                return;
            }

            // Adds the offsets to each reference, undoing MapBoundsToExtractionResult; a token at
            // text index 30 on page 0, with offsets 100 and 2, moves to index 130 on page 2.
            MapBoundsToResults(mergedResults, _indexOffset, _pageOffset);
        } 

        private static Document MapDomToBounds(Document dom, ResultsDocumentBounds bounds,  int indexOffset)
        {
            // Create new instances before overwriting as these are the same instances as the Original document
            var newDom = Document.Deserialize(dom.Serialize());
            // Skip and Take select the bounded pages from the copy; pages outside the range are
            // dropped when Pages is replaced below.
            var pages = newDom.Pages.Skip(bounds.StartPage).Take(bounds.PageCount).ToArray();
            int i;
            for (i = 0; i < pages.Length; i++)
            {
                // Page indexes restart at zero, and each nested text index is reduced by the same
                // offset so that positions stay relative to the sliced text.
                pages[i].PageIndex = i;
                pages[i].IndexInText -= indexOffset;
                
                // Sections, word groups and words may be null and are then skipped.
                if(pages[i].Sections != null)
                {
                    foreach (var pageSection in pages[i].Sections)
                    {
                        pageSection.IndexInText -= indexOffset;
                        if(pageSection.WordGroups != null)
                        {
                            foreach (var wordGroup in pageSection.WordGroups)
                            {
                                wordGroup.IndexInText -= indexOffset;
                                if(wordGroup.Words != null)
                                {
                                    foreach (var word in wordGroup.Words)
                                    {
                                        word.IndexInText -= indexOffset;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Length runs from the first page start to the end of the last page. For example, with
            // original page starts of 0, 100 and 250, StartPage 1, PageCount 2 and a last
            // TextLength of 80, offset 100 gives starts 0 and 150, so the length is 150 + 80 - 0 =
            // 230. Pages is not empty here because Create rejects a PageCount of zero or less.
            var docLength = pages.Last().IndexInText + pages.Last().TextLength - pages.First().IndexInText;
            
            newDom.Pages = pages;
            newDom.Length = docLength;
            
            return newDom;
        }

        private static string MapFileToBounds(string originalFilePath, string contentType, ResultsDocumentBounds bounds, IFileStorage storage)
        {
            // Only PDF and TIFF content is split into pages; any other content type throws below.
            if (contentType == "application/pdf")
            {
                // The PDF library must hold a valid license before pages are extracted.
                Check.Condition(PdfLicenseManager.HasValidLicense(), "PDF Library should have a valid license");
                
                using (var originalFileStream = storage.Read(originalFilePath))
                using (var pdfPartStream = new MemoryStream())
                {
                    PdfHelper.ExtractPages(originalFileStream, pdfPartStream, bounds.StartPage, bounds.PageCount);
                    // The temporary path gets the extension that matches the extracted format.
                    var tempFilePath = storage.GetTempFilePath() + ".pdf";
                    storage.Store(pdfPartStream, tempFilePath);
                    return tempFilePath;
                }
            }
            else if (contentType == "image/tiff")
            {
                using (var originalFileStream = storage.Read(originalFilePath))
                using (var tiffPartStream = new MemoryStream())
                {
                    TiffUtils.ExtractPages(originalFileStream, tiffPartStream, bounds.StartPage, bounds.PageCount);
                    var tempFilePath = storage.GetTempFilePath() + ".tiff";
                    storage.Store(tiffPartStream, tempFilePath);
                    return tempFilePath;
                }
            }

            throw new InvalidOperationException("Content doesn't contain multiple pages");
        }

        /// <summary>
        /// Recurses into Components, so nested values are shifted by the same offsets.
        /// </summary>
        private void MapBoundsToResults(ResultsDataPoint[] resultsDataPoints, int indexOffset, int pageOffset)
        {
            foreach (var resultsDataPoint in resultsDataPoints)
            {
                if (resultsDataPoint.Values != null)
                {
                    foreach (var resultsValue in resultsDataPoint.Values)
                    {
                        if (resultsValue.Reference != null)
                        {
                            // A reference with zero start and zero length is left untouched and
                            // keeps its zero position instead of gaining the offset; tokens follow
                            // the same rule.
                            if (resultsValue.Reference.TextStartIndex != 0 || resultsValue.Reference.TextLength != 0)
                            {
                                resultsValue.Reference.TextStartIndex += indexOffset;
                            }

                            if (resultsValue.Reference.Tokens != null)
                            {
                                foreach (var tokenRef in resultsValue.Reference.Tokens)
                                {
                                    if (tokenRef.TextStartIndex != 0 || tokenRef.TextLength != 0)
                                    {
                                        tokenRef.TextStartIndex += indexOffset;
                                    }

                                    // Page numbers are shifted whatever the text check decided.
                                    tokenRef.Page += pageOffset;
                                }
                            }
                        }

                        if (resultsValue.Components != null)
                        {
                            MapBoundsToResults(resultsValue.Components, indexOffset, pageOffset);
                        }
                    }
                }
            }
        }
        
        protected virtual void Dispose(bool disposing)
        {
            // Only the first disposing call deletes the temporary page file; later calls do
            // nothing.
            if (disposing && !_disposed)
            {
                _storage.Delete(NewOriginalFilePath);
                _disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        internal interface IFileStorage
        {
            Stream Read(string path);
            void Store(Stream stream, string path);
            void Delete(string path);
            string GetTempFilePath();
        }
        
        private class FileStorageImplementation: IFileStorage
        {
            /// <summary>
            /// Static, so all instances share it and concurrent callers create the temp folder
            /// under one lock.
            /// </summary>
            private static readonly object s_directoryCreationLock = new object();
            private readonly string _tempFileNamePrefix;
            
            public FileStorageImplementation(string tempFileNamePrefix)
            {
                _tempFileNamePrefix = tempFileNamePrefix;
            }
            
            public Stream Read(string path)
            {
                return File.OpenRead(path);
            }

            public void Store(Stream stream, string path)
            {
                using (var fileStream = File.OpenWrite(path))
                {
                    // Rewinds so that the whole stream is copied, whatever position the writer
                    // left it at.
                    stream.Seek(0, SeekOrigin.Begin);
                    stream.CopyTo(fileStream);
                }
            }

            public void Delete(string path)
            {
                File.Delete(path);
            }
            
            public string GetTempFilePath()
            {
                var rootFolder = Path.Combine(Path.GetTempPath(), "UiPath");

                if (!Directory.Exists(rootFolder))
                {
                    lock (s_directoryCreationLock)
                    {
                        // Checked again inside the lock because another thread may create the
                        // folder between the first check and taking the lock.
                        if (!Directory.Exists(rootFolder))
                        {
                            Directory.CreateDirectory(rootFolder);
                        }
                    }
                }

                // Prefix, underscore and a random name; callers append the extension.
                var documentTempFilePath = Path.Combine(rootFolder, _tempFileNamePrefix + "_" + Path.GetRandomFileName());
                return documentTempFilePath;
            }
        }
    }
}
