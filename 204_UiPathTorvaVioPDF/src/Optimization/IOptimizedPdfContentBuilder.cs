/*
 * Contract for building an optimized PDF from an operation context, run as a task.
 */
using System.Threading.Tasks;
using UiPath.TorvaVio.Data;

namespace UiPath.TorvaVio.PDF.Optimization
{
    internal interface IOptimizedPdfContentBuilder
    {
        Task GenerateOptimizedPdf(OperationContext context);
    }
}
