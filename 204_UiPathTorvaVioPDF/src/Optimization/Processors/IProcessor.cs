/*
 * Contract for one optimization strategy: a caller checks CanProcess with the content type, then
 * calls CreateOptimizedPdf to write the optimized PDF to the output stream.
 */
using System.IO;
using System.Threading.Tasks;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.DocumentModel;

namespace UiPath.TorvaVio.PDF.Optimization.Processors
{
    internal interface IProcessor
    {
        bool CanProcess(string contentType);

        Task<bool> CreateOptimizedPdf(Stream input, Stream output, TokenizedDocument document, OperationContext context);
    }
}
