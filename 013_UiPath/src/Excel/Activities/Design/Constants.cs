/*
 * Defines localized file-dialog filter strings for Excel, text, PDF, CSV and image files. Each one
 * is built from label|pattern pairs separated by pipes, with label text read from localized
 * resources when the class initializes.
 */
using UiPath.Excel.Activities.Design.Properties;

namespace UiPath.Excel.Activities.Design
{
    internal static class Constants
    {
        /// <summary>
        /// Three label/pattern pairs; the catch-all "All files" entry is the only label in these
        /// filters that is not localized.
        /// </summary>
        public static readonly string LocalizedExcelFilesFilter = $"{ UiPath_Excel_Activities_Design.XlsxFilter} (*.xlsx, *.xls, *.xlsm, *.xlsb)|*.xlsx;*.xls;*.xlsm;*.xlsb|{ UiPath_Excel_Activities_Design.TextFilter} (*.prn, *.txt, *.csv)|*.csv;*.prn;*.txt|All files(*.*)|*.*";

        public static readonly string LocalizedPdfFilesFilter = $"{UiPath_Excel_Activities_Design.PdfFilter} (*.pdf)|*.pdf";

        public static readonly string LocalizedCsvFilesFilter = $"{UiPath_Excel_Activities_Design.CSVFilter} (*.csv)|*.csv";

        /// <summary>
        /// A single pair matches both the .jpg and .jpeg extensions.
        /// </summary>
        public static readonly string LocalizedImageFilesFilter = $"{UiPath_Excel_Activities_Design.PngImageFileType_Label} (*.png)|*.png|{UiPath_Excel_Activities_Design.JpegImageFileType_Label} (*.jpg;*.jpeg)|*.jpg;*.jpeg";

    }
}
