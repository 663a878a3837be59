/*
 * Exposes an opened PDF through IPdfReader by delegating to an IPdfDocument from the digitizer's
 * PDF processor. It offers page count, one-based page text and rendering, page extraction,
 * embedded image listing, saving with optional new passwords, and an owner check. The constructor
 * must succeed before any other member is used, and Dispose releases the underlying document.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Drawing;
using System.IO;
using System.Linq;
using BitMiracle.LibTiff.Classic;
using UiPath.DocumentUnderstanding.Digitizer.Exceptions;
using UiPath.DocumentUnderstanding.Digitizer.Pdf;
using UiPath.DocumentUnderstanding.Digitizer.Utils;

namespace UiPath.DocumentUnderstanding.Digitizer.Reader
{
    [Obsolete("The DocoticPdfReader class is obsolete and will be removed in a future version. " +
              "Please use the functionality provided in IPdfDocument instead.")]
    public class DocoticPdfReader : IPdfReader
    {
        private readonly IPdfDocument _pdfDoc;
        private string _newUserPassword;
        private string _newOwnerPassword;

        public int NumberOfPages => _pdfDoc.PageCount;

        public DocoticPdfReader(string filePath, string password = null)
        {
            // This class disposes the file stream only when opening fails; on success it does not
            // dispose it.
            FileStream stream = File.OpenRead(filePath);
            try
            {
                var processor = DigitizerFactory.Instance.GetPdfProcessor();
                _pdfDoc = processor.OpenDocument(stream, password, true);
            }
            catch (PdfIncorrectPasswordException ex)
            {
                stream?.Dispose();
                // A wrong password surfaces as a PdfException, with the original kept as the inner
                // exception.
                throw new PdfException(ex.Message, ex);
            }
            catch (ArgumentException ex)
            {
                stream?.Dispose();
                // Only an ArgumentException with exactly this message is rewrapped; any other
                // message is rethrown unchanged.
                if (ex.Message == "Invalid input stream")
                {
                    throw new PdfException(ex.Message, ex);
                }

                throw;
            }
            catch
            {
                stream?.Dispose();
                throw;
            }
        }

        public void ExtractPages(IEnumerable<int> indexes, string outputPath)
        {
            // Indexes are passed through as given; File.Create truncates any existing file.
            using (IPdfDocument newPdfDoc = _pdfDoc.GeneratePdfDocument(indexes))
            using (FileStream outputStream = File.Create(outputPath))
            {
                newPdfDoc.Save(outputStream);
            }
        }

        public string GetPageText(int pageNo, bool withFormatting = false)
        {
            // Page numbers here are one-based, while Pages is indexed from zero.
            return _pdfDoc.Pages[pageNo - 1].GetText(withFormatting);
        }

        public List<Image> GetPageImages(int oneBasedPageNumber, ImageDpi targetDpi)
        {
            int pageIndex = oneBasedPageNumber - 1;
            // The stream is not disposed, because Image.FromStream requires its stream to stay
            // open for the image's lifetime.
            var imageStream = new MemoryStream();
            double dpi = GetDpi(_pdfDoc.Pages[pageIndex], targetDpi);
            _pdfDoc.Pages[pageIndex].DrawPage(imageStream, dpi, DigitizerImageFormat.Tiff);
            return new List<Image>
            {
                Image.FromStream(imageStream)
            };
        }

        private double GetDpi(IPdfPage page, ImageDpi imageDpi)
        {
            double initDpi = 72.0f;

            // Dividing the page size by the page resolution, taken as at least 72, gives the size
            // in inches.
            double widthInInches = page.Size.Width / Math.Max(initDpi, page.Resolution) ;
            double heightInInches = page.Size.Height / Math.Max(initDpi, page.Resolution);

            int imageDpiInt = (int) imageDpi;

            double finalImageWidth = widthInInches * imageDpiInt;
            double finalImageHeight = heightInInches * imageDpiInt;

            // If the render would exceed 3000 by 4000 pixels, the dpi is scaled by the smaller of
            // the two ratios so both sides fit. Example: a 612 by 792 page at resolution 72 is 8.5
            // by 11 inches. At 600 dpi that is 5100 by 6600, giving ratios 0.588 and 0.606, so the
            // dpi becomes round(600 * 0.588) = 353.
            if (finalImageWidth > 3000 || finalImageHeight > 4000)
            {
                double imageWidthRatio = 3000 / finalImageWidth;
                double imageHeigthtRatio = 4000 / finalImageHeight;

                double ratio = Math.Min(imageWidthRatio, imageHeigthtRatio);
                
                return Math.Round(imageDpiInt * ratio);
            }

            return imageDpiInt;
        }
        
        /// <summary>
        /// This is an iterator, so each image is decoded only when enumeration reaches it. Each
        /// MemoryStream stays open for its Image, and the page numbers yielded are zero-based.
        /// </summary>
        public IEnumerable<(Image image, int pageNumber, int assetX, int assetY)> GetImageAssets()
        {
            int maskCount = 0;
            for (int pageIdx = 0; pageIdx < _pdfDoc.PageCount; pageIdx++)
            {
                var page = _pdfDoc.Pages[pageIdx];
                maskCount = 0;
                for (int imgIdx = 0; imgIdx < page.EmbeddedImages.Length; imgIdx++)
                {
                    var pdfDocPage = page.EmbeddedImages[imgIdx];
                    // Plain images get their position among the non-mask images in the first
                    // index, while mask images get -1 there and their running mask number in the
                    // second. Example: a page holding a plain image, a mask, then another plain
                    // image yields (0, -1), (-1, 0) and (1, -1).
                    var pageLocalMaskIdx = pdfDocPage.IsMask || pdfDocPage.HasMask ? -1 : imgIdx - maskCount;
                    // maskCount is reset at the start of each page, so it counts masks per page.
                    var pageLocalImageIdx = (pdfDocPage.IsMask || pdfDocPage.HasMask) ? maskCount++ : -1;
                    var outputStream = new MemoryStream();
                    pdfDocPage.Save(outputStream);

                    yield return
                    (
                        Image.FromStream(outputStream),
                        pageIdx,
                        pageLocalMaskIdx,
                        pageLocalImageIdx
                    );
                }
            }
        }
        /// <summary>
        /// Set new password to save in.
        /// </summary>
        /// <param name="newUserPassword"></param>
        /// <param name="newOwnerPassword"></param>
        public void SetNewPassword(string newUserPassword, string newOwnerPassword)
        {
            _newUserPassword = newUserPassword;
            _newOwnerPassword = newOwnerPassword;
        }

        public void SaveChanges(Stream stream)
        {
            // With both new passwords empty, the document is saved as it is. If either is set,
            // both are passed on, so the other may be null or empty.
            if (string.IsNullOrEmpty(_newUserPassword) && string.IsNullOrEmpty(_newOwnerPassword))
            {
                _pdfDoc.Save(stream);
            }
            else
            {
                _pdfDoc.Save(stream, _newUserPassword, _newOwnerPassword);
            }
        }

        /// <summary>
        /// Check the if reader is owner (Can edit, annotate, form fill, accessibility, assemble, or print document) 
        /// </summary>
        /// <returns></returns>
        public bool IsOwner()
        {
            return _pdfDoc.HasOwnerPermission;
        }

        public void Dispose()
        {
            _pdfDoc.Dispose();
        }
    }
}
