/*
 * Decides whether an incoming PDF needs resizing and, if it does, passes it to the shared
 * optimizer. A PdfDocument is opened on the input only to ask DocumentScaling.PdfNeedsResizing,
 * and it is disposed before PdfOptimizer reads the same input stream.
 */
using System.IO;
using System.Threading.Tasks;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.DocumentModel;
using BitMiracle.Docotic.Pdf;

namespace UiPath.TorvaVio.PDF.Optimization.Processors
{
    internal class PdfProcessor : IProcessor
    {
        private readonly ScalingConfiguration _scalingConfiguration;
        private readonly DocumentScaling _scaling;

        public PdfProcessor() : this(ScalingConfiguration.Default)
        {
        }

        public PdfProcessor(ScalingConfiguration scalingConfiguration)
        {
            _scalingConfiguration = scalingConfiguration;
            _scaling = new DocumentScaling(scalingConfiguration);
        }

        public bool CanProcess(string contentType)
        {
            return contentType.IsPdfType();
        }

        public Task<bool> CreateOptimizedPdf(Stream input, Stream output, TokenizedDocument document, OperationContext context)
        {
            input.Seek(0, SeekOrigin.Begin);
            using (var pdf = new PdfDocument(input, PdfStreamProvider.Configuration))
            {
                // Returning false means nothing was written to the output stream.
                if (!_scaling.PdfNeedsResizing(pdf))
                {
                    return Task.FromResult(false);
                }
            }

            // Receives the same scaling configuration that drove the resize check.
            PdfOptimizer.CreateOptimizedPdf(input, output, document, context, _scalingConfiguration);
            return Task.FromResult(true);
        }
    }
}
