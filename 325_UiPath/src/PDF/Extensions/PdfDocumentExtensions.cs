/*
 * Appends each listed file, in enumeration order, to an existing PDF document, after loading the
 * PDF library license.
 */
using System.Collections.Generic;
using BitMiracle.Docotic.Pdf;

namespace UiPath.PDF.Extensions
{
    internal static class PdfDocumentExtensions
    {
        public static void AppendFiles(
            this PdfDocument pdfDocument,
             IEnumerable<string> fileList)
        {
            DocoticLicenseManager.Init();
            
            foreach (var file in fileList)
            {
                pdfDocument.Append(file);
            }
        }
    }
}
