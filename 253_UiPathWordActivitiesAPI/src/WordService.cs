using UiPath.Robot.Activities.Api;
using UiPath.Word.Activities.Properties;
using UiPath.Word.Activities.API.Models;
using System;
using UiPath.Word;
using UiPath.Shared.Activities;
using UiPath.Word.Windows.Utilities;

namespace UiPath.Word.Activities.API
{
    /// <summary>
    /// Created per request by WordRegistry as a transient service, so each resolution gets its own
    /// instance over the executor runtime.
    /// </summary>
    internal class WordService : IWordService
    {
        private IExecutorRuntime _executorRuntime;
        public WordService(IExecutorRuntime executorRuntime)
        {
            _executorRuntime = executorRuntime;
        }

        /// <summary>
        /// Uses the specified word document. Creates a new one if it does not exist at the specified path.
        /// </summary>
        /// <param name="documentPath">The path to the word document.</param>
        /// <param name="createNew">Indicates whether to create the document (overrides it) if the file does not exist.</param>
        /// <returns>An instance of <see cref="IWordDocumentHandle"/> which represents the opened document.</returns>
        public IWordDocumentHandle UseDocument(string documentPath, bool createNew = true)
        {
            if(!string.IsNullOrWhiteSpace(documentPath))
            {
                // Backslashes become forward slashes, then doubled slashes after a leading network
                // share prefix collapse once; for example "C:\\docs\\a.docx" becomes "C:/docs/a.docx".
                // A run of three or more slashes can still leave a double slash after the single Replace pass.
                documentPath = documentPath.Replace('\\', '/');
                var sharePrefix = documentPath.StartsWith("//") ? "//" : string.Empty;
                documentPath = sharePrefix + documentPath.Substring(sharePrefix.Length).Replace("//", "/");
            }
            // Null or whitespace paths skip normalization and go to FileDocument unchanged.
            return new WordDocumentHandle(new FileDocument(documentPath, createNew));
        }

        /// <summary>
        /// Uses a Word document (handles it busy until disposed).
        /// </summary>
        /// <param name="options">Configuration options.</param>
        /// <returns>The handle to the document.</returns>
        public IWordDocument UseWordDocument(WordUseOptions options)
        {
            var error = string.Format(UiPath_Word_Activities.InvalidCharactersInPath_Exception, nameof(UseWordDocument));
            // The path is validated and made absolute before any option is read, so an invalid
            // path fails before a document is opened.
            var absolutePath = PathExtensions.GetValidAbsolutePath(options.Path, error, UiPath_Word_Activities.FolderDoesNotExist, UiPath_Word_Activities.InvalidCharactersInPath_Exception, string.Empty, false);

            var createIfNotExists = options.CreateIfNotExist;
            var readOnly = options.ReadOnly;
            var autoSave = options.AutoSave;
            var sensitivityOperation = options.SensitivityOperation;
            var sensitivityLabel = options.SensitivityLabel;

            // The returned document stays busy until disposed, so the caller owns it and must
            // dispose it.
            return WordDocumentFactory.CreateRuntimeWordDocument(new WordArguments
            {
                Path = absolutePath,
                CreateIfNotExists = createIfNotExists,
                ReadOnly = readOnly,
                AutoSave = autoSave,
                SensitivityOperation = sensitivityOperation,
                SensitivityLabel = sensitivityLabel
            });
        }

        /// <summary>
        /// Uses a Word document with default settings (autosave and create if not exist).
        /// </summary>
        /// <param name="path">The path to the document.</param>
        /// <returns>The handle to the document.</returns>
        public IWordDocument UseWordDocument(string path)
            => UseWordDocument(new WordUseOptions { Path = path, CreateIfNotExist = true, AutoSave = true });
    }
}
