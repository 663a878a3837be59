using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Semantic.Activities.Models;
using UiPath.UIAutomationNext.Contracts;

namespace UiPath.Semantic.Activities.Services.Contracts
{
    /// <summary>
    /// Reads and fills PDFs; page ranges begin at startPageIndex and cover count pages.
    /// </summary>
    internal interface IPdfService
    {
        /// <summary>
        /// GetSchemaAsync and GetSchemaWithDOMAsync both take a PDF path and a root node; the
        /// second also uses the DOM.
        /// </summary>
        Task<Schema> GetSchemaAsync(string pdfFilePath, IUiNodeX rootNode, CancellationToken token);

        Task<Schema> GetSchemaWithDOMAsync(string pdfFilePath, IUiNodeX rootNode, CancellationToken token);

        /// <summary>
        /// Writes the values of the matched elements into the PDF.
        /// </summary>
        Task FillPdfAsync(SchemaMatching matching, CancellationToken token);

        /// <summary>
        /// Get document text
        /// </summary>
        /// <param name="pdfFilePath">PDF file path</param>
        /// <param name="startPageIndex">Start page index</param>
        /// <param name="count">Number of pages to render</param>
        /// <param name="token">Cancellation token</param>
        /// <returns><see cref="DocumentText"/></returns>
        Task<DocumentText> GetDocumentTextAsync(string pdfFilePath, int startPageIndex, int count, CancellationToken token);

        /// <summary>
        /// Get PDF Base64 information (image)
        /// </summary>
        /// <param name="pdfFilePath">PDF file path</param>
        /// <param name="startPageIndex">Start page index</param>
        /// <param name="count">Number of pages to render</param>
        /// <param name="token">Cancellation token</param>
        /// <returns><see cref="PdfInfo"/></returns>
        Task<PdfInfo> GetPdfBase64Async(string pdfFilePath, int startPageIndex, int count, CancellationToken token);

        /// <summary>
        /// Get pages as base64 (PDF Viewer)
        /// </summary>
        /// <param name="pdfFilePath">PDF file path</param>
        /// <param name="startPageIndex">Start page index</param>
        /// <param name="count">Number of pages to render</param>
        /// <param name="token">Cancellation token</param>
        /// <returns><see cref="PdfPageInfo"/> collection</returns>
        Task<PdfPageInfo[]> GetPagesAsBase64Async(string pdfFilePath, int startPageIndex, int count, CancellationToken token);

        /// <summary>
        /// Get PDF infos about the active Adobe Viewer
        /// </summary>
        /// <param name="pdfFilePaths">Opened PDF files in the viewer</param>
        /// <param name="token">Cancellation token</param>
        /// <returns>The retrieved PDF infos</returns>
        Task<IEnumerable<PdfViewerInfo>> GetViewerInfos(IEnumerable<string> pdfFilePaths, CancellationToken token);
    }

    /// <summary>
    /// Reads the open file and the page index from a PDF viewer process.
    /// </summary>
    internal interface IPdfViewerService
    {
        Task<string> GetOpenFileAsync(IUiNodeX node, string processName, CancellationToken token);

        Task<int> GetPageIndexAsync(IUiNodeX node, string processName, CancellationToken token);
    }
}
