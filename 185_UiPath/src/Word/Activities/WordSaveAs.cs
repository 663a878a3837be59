/*
 * Saves the scope's document to a new path in a chosen file format. At design time CacheMetadata
 * flags invalid path characters in the FilePath argument. At run time CheckParamsAndSetFilePath,
 * on the workflow thread, turns the input into an absolute path, appends the format's extension
 * when it is missing, and refuses to overwrite an existing file unless ReplaceExisting is set.
 * SaveAsInternal then performs the save on a task. The task returns null and EndExecute is not
 * overridden, so only the base class fault and cancellation handling applies.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading.Tasks;
using UiPath.Shared.Activities;
using UiPath.Word.Activities.Properties;
using UiPath.Word.Enums;
using UiPath.Word.Utilities;

namespace UiPath.Word.Activities
{
    [LocalizedDisplayName(nameof(Resources.WordSaveAsDisplayName))]
    [LocalizedDescription(nameof(Resources.WordSaveAsDescription))]
    public class WordSaveAs : WordInteropActivity
    {
        #region Properties

        #region Input

        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.WordSaveAs_FilePathDisplayName))]
        [RequiredArgument]
        public InArgument<string> FilePath { get; set; }

        /// <summary>
        /// DefaultValue only informs the designer; with no initializer, the property starts at the
        /// enum's default value.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.WordSaveAs_FileTypeDisplayName))]
        [DefaultValue(WordSaveAsType.Doc)]
        public WordSaveAsType SaveAsFileType { get; set; }

        [LocalizedCategory(nameof(Resources.Options))]
        [LocalizedDisplayName(nameof(Resources.WordSaveAs_ReplaceExistingDisplayName))]
        [DefaultValue(true)]
        public bool ReplaceExisting { get; set; } = true;

        #endregion Input
        #endregion Properties

        #region Constructors

        public WordSaveAs()
        {
        }
        #endregion Constructors

        #region Protected Methods

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Reports invalid path characters at design time, using the same message as the
            // run-time check.
            FilePath.AddPathValidationErrorIfNeeded(metadata.AddValidationError, Resources.InvalidCharactersInPath_Exception);
        }
        protected override Task<object> ExecuteAsync(AsyncCodeActivityContext context)
        {
            var fileToAdd = FilePath.Get(context);
            // Validation and path building happen before the task, so their exceptions surface
            // directly from ExecuteAsync.
            var file = CheckParamsAndSetFilePath(fileToAdd, SaveAsFileType, ReplaceExisting);

            return TaskUtilities.StartNew<object>(() =>
            {
                SaveAsInternal(Document, SaveAsFileType, file);
                return null;
            });
        }
        #endregion Protected Methods

        #region Internal Static Methods
        internal static string CheckParamsAndSetFilePath(string file, WordSaveAsType wordSaveAsType, bool replaceExisting)
        {
            // GetValidAbsolutePath receives separate messages for three cases: no path given, a
            // directory that does not exist, and invalid characters.
            var filePath = file.GetValidAbsolutePath(Resources.WordSaveas_NoFilePathGivenException, Resources.WordSaveAs_DirectoryDoesnotexistException, Resources.InvalidCharactersInPath_Exception);

            // A null or invalid resolved path throws even if the call above returned normally.
            if (filePath == null || !PathExtensions.IsPathValid(filePath))
            {
                throw new ArgumentException(Resources.InvalidCharactersInPath_Exception);
            }

            var extension = WordSaveAsTypeExtensions.GetExtension(wordSaveAsType);
            // The comparison ignores case. Assuming an extension of docx, "report.DOCX" is kept as
            // is, "report" becomes "report.docx", and "report.doc" becomes "report.doc.docx".
            if (!filePath.EndsWith("." + extension, StringComparison.OrdinalIgnoreCase))
            {
                filePath = filePath + "." + extension;
            }

            // The existence check uses the path after the extension is added, so it tests the file
            // that will actually be written. When replaceExisting is true, no check is made.
            if (!replaceExisting && File.Exists(filePath))
            {
                throw new ArgumentException(string.Format(Resources.WordSaveAs_FileExistsException, filePath));
            }

            return filePath;
        }

        internal static void SaveAsInternal(WordDocument wordDocument, WordSaveAsType wordSaveAsType, string filePath)
            => wordDocument.SaveAs(wordSaveAsType, filePath);

        #endregion Internal Static Methods
    }
}
