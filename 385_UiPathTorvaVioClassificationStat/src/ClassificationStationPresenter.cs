/*
 * Opens the classification station for a single document and hands back the classifier result once
 * the window closes. Show validates the inputs and wraps them in in-memory providers. It then
 * pre-builds an optimized PDF for the content before constructing the service. Only then does it
 * open the modal window. When the window reports success, the result is read back from the content
 * provider; otherwise an exception is built from the stored exception report and thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

using UiPath.DocumentProcessing.Contracts.Classification;
using UiPath.TorvaVio.ClassificationStation.Host.Local.Modules;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.Contracts;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Data.Extraction;
using UiPath.TorvaVio.Data.Providers;
using UiPath.TorvaVio.Data.Providers.Memory;
using UiPath.TorvaVio.Data.Taxonomy;
using UiPath.TorvaVio.Host.Local.Infrastructure;
using UiPath.TorvaVio.Localization;
using UiPath.TorvaVio.PDF.Optimization;
using UiPath.TorvaVio.PDF.Optimization.Processors;
using UiPath.TorvaVio.Utils;

using IOPath = System.IO.Path;

namespace UiPath.TorvaVio.ClassificationStation.Host.Local
{
    internal static class ClassificationStationPresenter
    {
        private const string WebAppSubfolder = "classification-station";
        /// <summary>
        /// Resolved once in the static constructor and passed to every service this class creates,
        /// so all windows serve the same web app folder.
        /// </summary>
        private static readonly string s_webAppRootFolder;

        /// <summary>
        /// Runs once before the first member is used, computing the web app folder next to the
        /// assembly that holds ClassificationStationService. CefSharp is initialized with that
        /// folder only after it is resolved, because the settings are built from it.
        /// </summary>
        static ClassificationStationPresenter()
        {
            s_webAppRootFolder = CefSharpPresenterUtils.GetWebAppRootFolder(IOPath.GetDirectoryName(typeof(ClassificationStationService).Assembly.Location), WebAppSubfolder);
            CefSharpPresenterUtils.InitializeCefSharp(CefSharpPresenterUtils.CreateSettings(s_webAppRootFolder, "/"));
        }

        /// <summary>
        /// Start, GetResult and CreateException are awaited in that order. The result is fetched
        /// only after the dialog has closed with a true outcome, and every other outcome ends in a
        /// thrown exception.
        /// </summary>
        public static async Task<ClassifierResult> Show(Content content, DocumentTaxonomy taxonomy, ClassifierResult classifierResults, TokenizedDocument dom, string rawText)
        {
            var classificationStationService = await CreateClassificationStationService(content, taxonomy, classifierResults, dom, rawText);
            if (!classificationStationService.Start())
            {
                throw await classificationStationService.CreateException();
            }

            return await classificationStationService.GetResult();
        }

        /// <summary>
        /// Every argument, including rawText, is checked before any provider is built.
        /// </summary>
        private static Task<ClassificationStationService> CreateClassificationStationService(Content content, DocumentTaxonomy taxonomy, ClassifierResult classifierResults, TokenizedDocument dom, string rawText)
        {
            Check.NotNull(content, nameof(content));
            Check.NotNull(taxonomy, nameof(taxonomy));
            Check.NotNull(classifierResults, nameof(classifierResults));
            Check.NotNull(dom, nameof(dom));
            Check.NotNull(rawText, nameof(rawText));

            var translationService = new TranslationService();
            // Extracted data is passed as null, so this provider is built only from the content,
            // classifier results, DOM and raw text. The document info and classification results
            // providers below both wrap this same instance, which the service later reads from.
            var memoryContentProvider = new MemoryContentProvider(content, (ExtractedData)null, classifierResults, dom, rawText);
            var memoryTaxonomyProvider = new MemoryTaxonomyProvider(taxonomy);
            var memoryDocumentInfoProvider = new DocumentInfoProvider(memoryContentProvider, memoryTaxonomyProvider);
            var classificationResultsProvider = new ClassificationResultsProvider(memoryContentProvider);
            // ContentId serves as both the window title name and the document id.
            return CreateServiceAndPrepareContent(content.ContentId, content, translationService, memoryContentProvider, memoryDocumentInfoProvider, classificationResultsProvider);
        }

        /// <summary>
        /// The optimized PDF is generated and awaited before the service is constructed, so a
        /// failure there surfaces before any window opens.
        /// </summary>
        public static async Task<ClassificationStationService> CreateServiceAndPrepareContent(string documentNameInTitle, Content content, ITranslationService translationService, IContentProvider contentProvider, IDocumentInfoProvider documentInfoProvider, IClassificationResultsProvider dataProvider)
        {
            await GenerateOptimizedPdf(content, contentProvider);
            return new ClassificationStationService(documentNameInTitle, content.ContentId, contentProvider, translationService, documentInfoProvider, dataProvider, s_webAppRootFolder);
        }

        private static async Task GenerateOptimizedPdf(Content content, IContentProvider contentProvider)
        {
            // The processors are handed to the builder in this order: images first, then PDF.
            var processors = new List<IProcessor>
            {
                new ImageProcessor(),
                new PdfProcessor()
            };
            var pdfBuilder = new DefaultOptimizedPdfBuilder(contentProvider, processors);
            // CancellationToken.None means the PDF generation cannot be cancelled once started.
            var ctx = new OperationContext(content.ContentId, System.Threading.CancellationToken.None);
            await pdfBuilder.GenerateOptimizedPdf(ctx);
        }
    }
}
