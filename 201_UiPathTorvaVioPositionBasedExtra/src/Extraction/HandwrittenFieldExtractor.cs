/*
 * Builds a per-page cache of handwriting recognition results for one matched document, then serves
 * that cache read-only. CreateExtractor goes through each matched page and collects the
 * handwritten field and table-cell regions its page template declares. It renders the page on
 * demand, crops each region, drops crops the empty-area detector flags and shrinks large ones. All
 * remaining crops go base64-encoded in a single batch call to the server caller. Responses are
 * filed under their template page through a tag-to-page map, and failed or unknown-tag responses
 * are traced and skipped; ExtractShredsInPage and GetHandwrittenFieldCount only read that cache.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading.Tasks;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.DocumentProcessing.Contracts.Taxonomy;
using UiPath.TorvaVio.ImageProcessing;
using UiPath.TorvaVio.ImageProcessing.EmptyAreaDetection;
using UiPath.TorvaVio.PositionBasedExtraction.Matching;
using UiPath.TorvaVio.PositionBasedExtraction.Storage.Model;
using UiPath.TorvaVio.PositionBasedExtraction.Storage;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Utils;
using UiPath.TorvaVio.Utils.Collections;
using UiPath.TorvaVio.Utils.DocumentUnderstandingClient;
using System.Diagnostics;

namespace UiPath.TorvaVio.PositionBasedExtraction.Extraction
{
    internal class HandwrittenFieldExtractor : IHandwrittenFieldExtractor
    {
        /// <summary>
        /// Keyed by template page number. Every matched page gets an entry, even one with no
        /// handwritten regions or no successful responses, so a missing key means the page was not
        /// in the matched document.
        /// </summary>
        private readonly IDictionary<int, List<ShredResponse>> _responseCache;

        /// <summary>
        /// Private, so instances come only from CreateExtractor, which fills the cache completely
        /// before constructing.
        /// </summary>
        private HandwrittenFieldExtractor(IDictionary<int, List<ShredResponse>> cache)
        {
            Check.NotNull(cache, nameof(cache));
            _responseCache = cache;
        }

        public Task<IReadOnlyList<ShredResponse>> ExtractShredsInPage(int pageTemplateIndex)
        {
            if (_responseCache == null)
            {
                throw new InvalidOperationException("Handwriting extraction has not been performed");
            }

            // A page without shreds still has an empty list and returns normally; only a page
            // number outside the matched document raises here.
            if (!_responseCache.ContainsKey(pageTemplateIndex))
            {
                throw new ArgumentException($"Invalid page index {pageTemplateIndex}");
            }

            // Nothing is computed here: the cached list itself is returned through a read-only
            // interface, wrapped in an already completed task.
            return Task.FromResult((IReadOnlyList<ShredResponse>)_responseCache[pageTemplateIndex]);
        }

        public ImmutableDictionary<int, int> GetHandwrittenFieldCount()
        {
            if (_responseCache == null)
            {
                throw new InvalidOperationException("Handwriting extraction has not been performed");
            }

            var builder = ImmutableDictionary.CreateBuilder<int, int>();

            // Counts only successful responses, so pages without any report zero; for example,
            // three responses on page 1 and none on page 2 give {1: 3, 2: 0}.
            foreach (var kvp in _responseCache)
            {
                builder.Add(kvp.Key, kvp.Value.Count);
            }

            return builder.ToImmutable();
        }

        public static async Task<HandwrittenFieldExtractor> CreateExtractor(
            IDocumentUnderstandingServerCaller duServerCaller,
            PageContentProvider contentProvider,
            IFieldTemplateMetadataProvider metadataProvider,
            IEmptyAreaDetector emptyAreaDetector,
            MatchedDocument matchedDocument,
            Field[] capabilitiesFields,
            string documentTypeId,
            System.Threading.CancellationToken cancellationToken)
        {
            Check.NotNull(duServerCaller, nameof(duServerCaller));
            Check.NotNull(contentProvider, nameof(contentProvider));
            Check.NotNull(metadataProvider, nameof(metadataProvider));
            Check.NotNull(emptyAreaDetector, nameof(emptyAreaDetector));
            Check.NotNull(matchedDocument, nameof(matchedDocument));
            Check.NotNull(capabilitiesFields, nameof(capabilitiesFields));
            Check.NotEmpty(documentTypeId, nameof(documentTypeId));

            var cache = new Dictionary<int, List<ShredResponse>>();

            // An empty document yields an extractor with an empty cache, and the server is not
            // called at all.
            if (matchedDocument.Pages.Length == 0)
            {
                return new HandwrittenFieldExtractor(cache);
            }

            var requests = new List<ShredRequest>();
            var pageNumberMap = new Dictionary<string, int>();

            foreach (var page in matchedDocument.Pages)
            {
                // Dictionary.Add throws if two matched pages share the same template page number.
                cache.Add(page.PageTemplate.Page, new List<ShredResponse>());

                var regions = ExtractHandwritingRegions(page.PageTemplate, metadataProvider,
                    capabilitiesFields, documentTypeId);

                // Skipping here, before the renderer is created, means pages without handwritten
                // regions are never rendered.
                if (regions.Length == 0)
                {
                    continue;
                }

                var pageRotation = page.Page.GetMostCommonRotation();
                var pageSize = page.Page.Size;
                // The page size is swapped to match the page's dominant rotation, so the renderer
                // works in the same orientation as the corrected image.
                var rotatedPageSize = pageSize.Rotate(pageRotation, pageSize.Width, pageSize.Height);

                // The renderer is disposed after each page, freeing that page's bitmap before the
                // next page is processed.
                using (var rendererProvider = new LazyPageRenderer(contentProvider, rotatedPageSize, page.Page.PageIndex, pageRotation, page.Outcome.Transformation))
                {
                    foreach (var region in regions)
                    {
                        // The first call renders the page, and later regions reuse that bitmap;
                        // the crop of region.Box goes to the converter, which returns an empty
                        // string for a blank crop.
                        var base64Image = ExtractionUtils.ExtractFromImage(rendererProvider.GetRenderedPage(),
                            region.Box, b => ConvertToBase64ImageIfNotEmpty(b, emptyAreaDetector));

                        if (string.IsNullOrEmpty(base64Image))
                        {
                            Trace.TraceInformation($"Shred generated for {region.Tag} appears to be an empty image. It will not be uploaded to DU.");
                            continue;
                        }

                        var shredRequest = new ShredRequest
                        {
                            Tag = region.Tag,
                            Image = base64Image
                        };

                        // The map is the only way to route a response back to its page. Add throws
                        // if the same tag comes up twice.
                        pageNumberMap.Add(region.Tag, region.TemplatePageIndex);
                        requests.Add(shredRequest);
                    }
                }
            }
            // One batch request covers the whole document and also runs when every crop was empty,
            // in which case the request list is empty.
            var responses = await duServerCaller.ExtractHandwriting(matchedDocument.Pages.Length, requests, cancellationToken)
                                                .ConfigureAwait(false);
            
            foreach (var response in responses)
            {
                // A response carrying an error message is traced and dropped, so that page simply
                // ends up with fewer cached entries.
                if (!string.IsNullOrWhiteSpace(response.ErrorMessage))
                {
                    Trace.TraceWarning($"Could not extract handwriting for shred with tag {response.Tag}. Error: {response.ErrorMessage}");
                    continue;
                }

                if (!pageNumberMap.TryGetValue(response.Tag, out int pageNumber))
                {
                    Trace.TraceError($"Received handwriting response for unknown tag {response.Tag}. Error: {response.ErrorMessage}");
                    continue;
                }

                // The key always exists, because TemplatePageIndex is the template page number
                // added to the cache earlier.
                cache[pageNumber].Add(response);
            }

            return new HandwrittenFieldExtractor(cache);
        }

        /// <summary>
        /// Flattens the requested capability fields, including nested components, into a
        /// case-insensitive id set. It keeps template fields that are requested and flagged as
        /// handwriting, and keeps only the first region of each duplicate tag. A table cell is kept
        /// when both the table's field id and its column header's field id are requested, and the
        /// column field is flagged as handwriting. Table cells are not deduplicated.
        /// </summary>
        internal static ImageRegion[] ExtractHandwritingRegions(PageTemplate pageTemplate,
            IFieldTemplateMetadataProvider fieldMetadataProvider, Field[] capabilitiesFields,
            string documentTypeId)
        {
            // all fields from the Capabilities, that we need to extract, including components

            var flattenedFields = capabilitiesFields.EnumerateTree(f => f.Components)
                                                    .Select(f => f.FieldId)
                                                    .ToImmutableHashSet(StringComparer.OrdinalIgnoreCase);

            // only handwritten fields
            var regionsFromFields = pageTemplate.Fields
                                    .Where(f => flattenedFields.Contains(f.Field))
                                    .Where(f =>  fieldMetadataProvider.IsHandwritingField(documentTypeId, f.Field))
                                    .Select(f => new ImageRegion
                                     {
                                         Tag = ExtractionUtils.CreateTag(f, pageTemplate.Page),
                                         Box = f.Box,
                                         TemplatePageIndex = pageTemplate.Page
                                     })
                                    .GroupBy(s => s.Tag) // there can be duplicates, e.g. for tax ids
                                    .Select(g => g.First());
            // only handwritten fields
            var regionsFromTables = pageTemplate.Tables.Where(t => flattenedFields.Contains(t.FieldId))
                                        .SelectMany(table => table.Cells
                                                                  .Select(c => (Cell: c, FieldId: table.Headers[c.Column].FieldId)))
                                        .Where(c => flattenedFields.Contains(c.FieldId))
                                        .Where(c => fieldMetadataProvider.IsHandwritingField(documentTypeId, c.FieldId))
                                        .Select(c => new ImageRegion { Tag = ExtractionUtils.CreateTag(c.Cell, c.FieldId, pageTemplate.Page), Box = c.Cell.Box, TemplatePageIndex = pageTemplate.Page });
            // Field regions come before table-cell regions. ToArray runs the deferred queries
            // once, so the metadata provider is consulted a single time per field.
            return regionsFromFields.Concat(regionsFromTables).ToArray();
        }

        /// <summary>
        /// An empty string tells the caller to skip the crop. Otherwise this returns the base64 of
        /// the crop, or of a resized copy, which is disposed right after encoding. The incoming
        /// bitmap is not disposed here.
        /// </summary>
        private static string ConvertToBase64ImageIfNotEmpty(Bitmap bitmap, IEmptyAreaDetector emptyAreaDetector)
        {
            if (emptyAreaDetector.IsEmpty(bitmap))
            {
                return string.Empty;
            }

            // Images under the pixel limit are encoded unchanged; larger ones are scaled to the
            // dimensions IsResizeNecessary computed.
            if (!ImageConstraints.IsResizeNecessary(bitmap, out int newWidth, out int newHeight))
            {
                return ImageUtils.BitmapToBase64(bitmap);
            }

            using (var resized = ImageUtils.ResizeImage(bitmap, newWidth, newHeight))
            {
                return ImageUtils.BitmapToBase64(resized);
            }
        }
    }
}
