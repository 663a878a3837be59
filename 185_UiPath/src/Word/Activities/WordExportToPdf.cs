/*
 * Saves the Word document held by the interop base class as a PDF. The target path is made
 * absolute and checked on the calling thread, and an existing file is refused when ReplaceExisting
 * is false. Only after that is the export started on a background task.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using UiPath.Word.Utilities;

namespace UiPath.Word.Activities
{
    public class WordExportToPdf : WordInteropActivity
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("FilePathDisplayName")]
        [RequiredArgument]
        public InArgument<string> FilePath { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName("WordExportToPdf_ReplaceExistingDisplayName")]
        [DefaultValue(true)]
        public bool ReplaceExisting { get; set; } = true;

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Design-time check of the path for invalid characters.
            FilePath.AddPathValidationErrorIfNeeded(metadata.AddValidationError, UiPath.Word.Activities.Properties.UiPath_Word_Activities.InvalidCharactersInPath_Exception);
        }

        protected override Task<object> ExecuteAsync(AsyncCodeActivityContext context)
        {
            var file = FilePath.Get(context);
            // The checks run before the task, so a bad path or an existing file faults the
            // activity without touching the document.
            var filePath = CheckParamsAndSetFilePath(file, ReplaceExisting);

            return TaskUtilities.StartNew(() =>
            {
                ExportPDFInternal(Document, filePath);
                return (object)null;
            });
        }

        internal static string CheckParamsAndSetFilePath(string file, bool replaceExisting)
        {
            var filePath = file.GetValidAbsolutePath(UiPath.Word.Activities.Properties.UiPath_Word_Activities.InvalidCharactersInPath_Exception,
                UiPath.Word.Activities.Properties.UiPath_Word_Activities.FolderDoesNotExist, UiPath.Word.Activities.Properties.UiPath_Word_Activities.InvalidCharactersInPath_Exception);

            // Example: with ReplaceExisting false and the resolved path already on disk, an
            // ArgumentException naming that path is thrown. With ReplaceExisting true, no
            // existence check is made.
            if (!replaceExisting && File.Exists(filePath))
            {
                throw new ArgumentException(string.Format(UiPath.Word.Activities.Properties.UiPath_Word_Activities.WordExportToPdf_FileExistsException, filePath));
            }
            return filePath;
        }

        internal static void ExportPDFInternal(WordDocument wordDocument, string filePath)
        {
            wordDocument.ExportPdf(filePath);
        }
    }
}
