using UiPath.Word.Activities.API.Models;
using UiPath.Word;

namespace UiPath.Word.Activities.API
{
    /// <summary>
    /// Entry point for coded workflows; UseDocument returns a file-based handle for the
    /// IWordDocumentHandle methods, UseWordDocument returns an IWordDocument for the runtime
    /// methods, and the two handle kinds are not interchangeable between the method families.
    /// </summary>
    public interface IWordService
    {
        /// <summary>
        /// Uses the specified document path. Creates a new one if none exists.
        /// </summary>
        /// <param name="documentPath">The path to the document.</param>
        /// <param name="createNew">Indicates whether to create the document (overrides it) if the file does not exist.</param>
        /// <returns>An instance of <see cref="IWordDocumentHandle"/> which represents the opened document.</returns>
        IWordDocumentHandle UseDocument(string documentPath, bool createNew = true);

        /// <summary>
        /// Uses a Word document (handles it busy until disposed).
        /// </summary>
        /// <param name="options">Configuration options.</param>
        /// <returns>The handle to the document.</returns>
        IWordDocument UseWordDocument(WordUseOptions options);

        /// <summary>
        /// Uses a Word document with default settings (autosave and create if not exist).
        /// </summary>
        /// <param name="path">The path to the document.</param>
        /// <returns>The handle to the document.</returns>
        IWordDocument UseWordDocument(string path);
    }
}
