/*
 * Turns an image upload into a PDF and then hands it to the shared PDF optimizer. The input is
 * rewound and drawn into a fresh in-memory PDF, one page per TIFF frame or a single page for other
 * image types, with each image scaled by a DocumentScaling built from the same
 * ScalingConfiguration. The saved bytes and that configuration then go to PdfOptimizer, which
 * writes the output stream. All work runs synchronously, and the returned task is already
 * complete.
 */
using System.Collections.Immutable;
using UiPath.TorvaVio.Utils;
using System.Linq;
using System.IO;
using System.Threading.Tasks;
using UiPath.TorvaVio.Data;
using UiPath.TorvaVio.Data.DocumentModel;
using BitMiracle.Docotic.Pdf;
using System.Drawing;

namespace UiPath.TorvaVio.PDF.Optimization.Processors
{
    internal class ImageProcessor : IProcessor
    {
        /// <summary>
        /// Passed on to PdfOptimizer, so the drawing scale and the optimizer use the same settings.
        /// </summary>
        private readonly ScalingConfiguration _scalingConfiguration;
        private readonly DocumentScaling _scaling;
        /// <summary>
        /// Uses ScalingConfiguration.Default.
        /// </summary>
        public ImageProcessor() : this(ScalingConfiguration.Default)
        {
        }

        public ImageProcessor(ScalingConfiguration scalingConfiguration)
        {
            _scalingConfiguration = scalingConfiguration;
            _scaling = new DocumentScaling(scalingConfiguration);
        }
        public bool CanProcess(string contentType)
        {
            return contentType.IsValidImageType();
        }

        public Task<bool> CreateOptimizedPdf(Stream input, Stream output, TokenizedDocument document, OperationContext context)
        {
            // Reading starts from the beginning whatever the stream's current position; the
            // buffer's initial capacity is taken from the input's full length.
            input.Seek(0, SeekOrigin.Begin);
            using (var outputBuffer = new MemoryStream((int)input.Length))
            {
                using (var pdf = new PdfDocument(PdfStreamProvider.Configuration))
                {
                    // TIFF is matched by this exact content type string, so a TIFF sent under any
                    // other type takes the single-page Image.FromStream path.
                    if (document.ContentType == "image/tiff")
                    {
                        CreatePdfFromTiff(input, pdf);
                    }
                    else
                    {
                        using (var image = Image.FromStream(input))
                        {
                            // Orientation is corrected before the scale is chosen, so
                            // DetermineBestScale measures the corrected image.
                            image.CorrectOrientationAndFlip();
                            float scale = _scaling.DetermineBestScale(image);
                            // Draws on the first page the new document already holds rather than
                            // adding a page.
                            PdfImageUtils.DrawImageInPdf(pdf, pdf.Pages.First(), image, scale);
                        }
                    }
                    // Saving inside the using block completes the PDF before it is disposed; the
                    // buffer outlives the document for the optimizer call.
                    pdf.Save(outputBuffer);
                }

                PdfOptimizer.CreateOptimizedPdf(outputBuffer, output, document, context, _scalingConfiguration);
            }

            // Returns true whenever no exception was thrown.
            return Task.FromResult(true);
        }

        /// <summary>
        /// Draws each TIFF frame on its own page: frame 0 goes onto the existing first page, and
        /// frames 1 and later onto newly added pages, so a 3-frame TIFF gives 3 pages. Each frame
        /// gets its own scale.
        /// </summary>
        private void CreatePdfFromTiff(Stream input, PdfDocument pdf)
        {
            var images = TiffUtils.SplitTiffPages(input);
            for (int i = 0; i < images.Length; i++)
            {
                // Each split frame stream is disposed once its frame is drawn.
                using (var stream = images[i])
                {
                    using (var image = Image.FromStream(stream))
                    {
                        var page = i == 0 ? pdf.Pages[i] : pdf.AddPage();
                        float scale = _scaling.DetermineBestScale(image);
                        PdfImageUtils.DrawImageInPdf(pdf, page, image, scale);
                    }
                }
            }
        }
    }
}
