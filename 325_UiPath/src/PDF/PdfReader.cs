/*
 * Wraps one open PDF document behind the file-reader interface, serving page text, rendered pages,
 * embedded image assets, password changes and page extraction. The document is opened in the
 * constructor, optionally with a password, and released by Dispose. The static constructor loads
 * the library license before the first instance is created. Page numbers passed to the text and
 * image methods are one-based and are shifted to zero-based indexes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using BitMiracle.Docotic.Pdf;
using UiPath.PDF.Extensions;

//disabling default warning suppressions because it doesn't contain rule CA1001
#pragma warning disable CA1001 // Types that own disposable fields should be disposable

namespace UiPath.PDF
{
    internal sealed class PdfReader : IFileReader
    {
        private readonly PdfDocument _pdfDoc;

        static PdfReader()
        {
            DocoticLicenseManager.Init();
        }

        public int NumberOfPages => _pdfDoc.PageCount;
        
        public PdfReader(string filePath, string password = null)
        {
            // An empty password is treated like no password, so the single-argument open is used.
            _pdfDoc = string.IsNullOrEmpty(password) ? new PdfDocument(filePath) : new PdfDocument(filePath, password);
        }

        /// <summary>
        /// Builds a new document from zero-based indexes, keeping their order and any repeats. The
        /// indexes are split into runs with no duplicate, and each run is copied, saved to memory
        /// and appended. For example, [0,1,0] becomes [0,1] and [0], giving three pages.
        /// </summary>
        public void ExtractPages(IEnumerable<int> indexes, string outputPath)
        {
            using var pdf = new PdfDocument();

            foreach (var sequence in GetSequencesOfUniqueElements(indexes))
            {
                using var stream = new MemoryStream();
                using var reader = _pdfDoc.CopyPages(sequence.ToArray());

                reader.Save(stream);
                pdf.Append(stream.ToArray());
            }

            pdf.ExtractPages(0);
            pdf.Save(outputPath);
        }

        /// <summary>
        /// Starts a new run whenever the next index is already in the current run, so order is kept
        /// and no run holds a duplicate. For example, 2,3,2,2,4 gives [2,3], [2], [2,4]. Empty
        /// input gives a single empty run.
        /// </summary>
        internal IEnumerable<IEnumerable<int>> GetSequencesOfUniqueElements(IEnumerable<int> indexes)
        {
            var sequences = new List<IEnumerable<int>>();
            var currentSet = new List<int>();
            foreach (var element in indexes)
            {
                if (currentSet.Contains(element))
                {
                    sequences.Add(currentSet);
                    currentSet = new List<int> { element };
                    continue;
                }

                currentSet.Add(element);
            }

            sequences.Add(currentSet);
            return sequences;
        }

        public string GetPageText(int pageNo, bool withFormatting = false) =>
            _pdfDoc.Pages[pageNo - 1].GetText(new PdfTextExtractionOptions { WithFormatting = withFormatting });

        /// <summary>
        /// The whole page is rendered at the requested resolution and returned as a one-element
        /// list.
        /// </summary>
        public List<Image> GetPageImages(int pageNo, ImageDpi targetDpi)
        {
            var pdfDocPage = _pdfDoc.Pages[pageNo - 1];

            return new List<Image> { pdfDocPage.DrawPage(targetDpi) };
        }
        
        /// <summary>
        /// Masks are numbered on their own across the whole document; the asset index on a page
        /// skips masks already counted on that page. maskCount is shared by the lazy query, so enumerating it
        /// twice keeps counting on.
        /// </summary>
        public IEnumerable<(Image Image, int PageIndex, int AssetIndex, int MaskIndex)> GetImageAssets() 
        {
            // For example, page 0 holding [image, mask, image] yields asset indexes 0 and 1 with
            // mask index 0. A mask opening page 1 then gets mask index 1, because pageMaskStart
            // was captured as 1 when that page began.
            var maskCount = 0;
            return _pdfDoc.Pages.SelectMany((page, pageIndex) =>
            {
                var pageMaskStart = maskCount;
                return GetImageAssets(page).Select((asset, assetIndex) =>
                    asset.isMask
                        ? (Image: asset.Image, PageIndex: pageIndex, AssetIndex: -1, MaskIndex: maskCount++)
                        : (Image: asset.Image, PageIndex: pageIndex, AssetIndex: assetIndex - (maskCount - pageMaskStart), MaskIndex: -1));
            }); 
        }

        /// <summary>
        /// An image counts as a mask if it is flagged as one or carries a mask. Each image is saved
        /// to memory and decoded into an Image through the Bitmap type converter.
        /// </summary>
        private IEnumerable<(Image Image, bool isMask)> GetImageAssets(PdfPage pdfDocPage)
        {
            TypeConverter tc = TypeDescriptor.GetConverter(typeof(Bitmap));

            foreach (var pdfImage in pdfDocPage.GetImages())
            {
                using var ms = new MemoryStream();
                pdfImage.Save(ms);
                yield return ((Image)tc.ConvertFrom(ms.ToArray()), pdfImage.IsMask || pdfImage.Mask != null);
            }
        }

        /// <summary>
        /// Null passwords become empty strings. The new passwords appear in output written by
        /// SaveChanges.
        /// </summary>
        public void SetNewPassword(string newUserPassword, string newOwnerPassword)
        {
            _pdfDoc.UserPassword = newUserPassword ?? "";
            _pdfDoc.OwnerPassword = newOwnerPassword ?? "";
        }

        public void SaveChanges(Stream stream) =>
            _pdfDoc.Save(stream);

        public static bool IsUserPasswordProtected(string fileName) =>
            PdfDocument.IsPasswordProtected(fileName);

        /// <summary>
        /// Reports whether the document was opened with owner-level permissions.
        /// </summary>
        public bool IsOwner() => _pdfDoc.Permissions.IsOwner;

        public void Dispose()
        {
            _pdfDoc.Dispose();
        }
    }
}
