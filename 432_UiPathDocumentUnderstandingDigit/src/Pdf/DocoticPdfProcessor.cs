using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using UiPath.DocumentUnderstanding.Digitizer.Exceptions;
using UiPath.DocumentUnderstanding.Digitizer.Utils;
using Docotic = BitMiracle.Docotic.Pdf;

namespace UiPath.DocumentUnderstanding.Digitizer.Pdf
{
    /// <summary>
    /// Opens documents with the PDF library, buffers coming from the stream configuration.
    /// </summary>
    internal sealed class DocoticPdfProcessor : IPdfProcessor
    {
        private readonly WrappedStreamConfiguration _streamConfiguration;

        internal DocoticPdfProcessor(WrappedStreamConfiguration streamConfiguration)
        {
            _streamConfiguration = Check.NotNull(streamConfiguration, nameof(streamConfiguration));
        }

        public IPdfDocument OpenDocument(Stream stream, string password, bool disposeStream)
        {
            if (stream == null || !stream.CanRead)
            {
                throw new ArgumentException("Invalid input stream");
            }

            Docotic.PdfDocument document;
            try
            {
                document = new Docotic.PdfDocument(stream, password, _streamConfiguration.AsPdfOptions());
            }
            catch (Docotic.PdfIncorrectPasswordException ex)
            {
                throw new PdfIncorrectPasswordException(ex.Message, ex);
            }
            catch (Docotic.PdfException ex)
            {
                throw new ArgumentException("Invalid input stream", ex);
            }

            return new DocoticPdfDocument(document, disposeStream ? stream : null);
        }
    }

    internal sealed class DocoticPdfDocument : IPdfDocument
    {
        private readonly Docotic.PdfDocument _document;
        private readonly Stream _ownedStream;

        internal DocoticPdfDocument(Docotic.PdfDocument document, Stream ownedStream)
        {
            _document = document;
            _ownedStream = ownedStream;
            Pages = document.Pages.Select(page => (IPdfPage)new DocoticPdfPage(page)).ToList();
        }

        public int PageCount => _document.PageCount;

        public IReadOnlyList<IPdfPage> Pages { get; }

        public bool HasOwnerPermission => _document.Permissions.IsOwner;

        public IPdfDocument GeneratePdfDocument(IEnumerable<int> pageIndexes)
        {
            return new DocoticPdfDocument(_document.CopyPages(pageIndexes.ToArray()), null);
        }

        public void Save(Stream stream)
        {
            _document.Save(stream);
        }

        public void Save(Stream stream, string userPassword, string ownerPassword)
        {
            if (HasOwnerPermission)
            {
                _document.UserPassword = userPassword;
                _document.OwnerPassword = ownerPassword;
            }

            _document.Save(stream);
        }

        public void Dispose()
        {
            _document.Dispose();
            _ownedStream?.Dispose();
        }
    }

    internal sealed class DocoticPdfPage : IPdfPage
    {
        private readonly Docotic.PdfPage _page;

        internal DocoticPdfPage(Docotic.PdfPage page)
        {
            _page = page;
        }

        public Size Size => PdfHelper.GetAdjustedPageSize(_page);

        public double Resolution => _page.Canvas.Resolution;

        public IPdfImage[] EmbeddedImages => _page.GetImages().Select(image => (IPdfImage)new DocoticPdfImage(image)).ToArray();

        public string GetText(bool withFormatting)
        {
            return _page.GetText(new Docotic.PdfTextExtractionOptions { WithFormatting = withFormatting });
        }

        public void DrawPage(Stream output, double dpi, DigitizerImageFormat format)
        {
            var options = Docotic.PdfDrawOptions.Create();
            options.HorizontalResolution = dpi;
            options.VerticalResolution = dpi;
            options.BackgroundColor = new Docotic.PdfRgbColor(Color.White);
            options.Format = format == DigitizerImageFormat.Tiff ? Docotic.PdfDrawFormat.Tiff : Docotic.PdfDrawFormat.Jpeg;
            _page.Save(output, options);
            output.Seek(0, SeekOrigin.Begin);
        }
    }

    internal sealed class DocoticPdfImage : IPdfImage
    {
        private readonly Docotic.PdfImage _image;

        internal DocoticPdfImage(Docotic.PdfImage image)
        {
            _image = image;
        }

        public bool IsMask => _image.IsMask;

        public bool HasMask => _image.Mask != null;

        public void Save(Stream output)
        {
            _image.Save(output);
            output.Seek(0, SeekOrigin.Begin);
        }
    }
}
