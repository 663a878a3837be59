/*
 * Holds two PDF helpers. The first checks for a ".pdf" extension, treating a null extension as
 * empty. The second builds a new document from the given files and saves it to the output path.
 */
using System.Collections.Generic;
using System.IO;
using BitMiracle.Docotic.Pdf;
using UiPath.PDF.Extensions;

namespace UiPath.PDF
{
    internal static class PdfHelper
    {
        public const string PdfExtension = ".pdf";

        public static bool FilenameContainsPdfExtension(string filename)
        {
            return (Path.GetExtension(filename) ?? string.Empty).ToLower().Equals(PdfExtension);
        }
        
        public static void JoinPdfFiles(IEnumerable<string> fileList, string outputFile)
        {
            using var pdf = new PdfDocument();
            pdf.AppendFiles(fileList);
            pdf.ExtractPages(0);
            pdf.Save(outputFile);
        }
    }
}
