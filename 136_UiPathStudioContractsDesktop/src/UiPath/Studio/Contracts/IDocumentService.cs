using System.Threading.Tasks;

namespace UiPath.Studio.Contracts
{
    /// <summary>
    /// The open documents (the shell implements it).
    /// </summary>
    public interface IDocumentService
    {
        Task SaveAsync(IDocument document);

        /// <summary>Saves the open document of the file; null when the file is not open.</summary>
        Task<IDocument> SaveDocumentAsync(string filePath);

        Task SaveAll();

        /// <summary>The open documents.</summary>
        System.Collections.Generic.IEnumerable<IDocument> Documents { get; }

        /// <summary>The document being edited; null when none is.</summary>
        IDocument ActiveDocument { get; set; }

        event System.EventHandler<DocumentEventArgs> DocumentCreated;

        /// <summary>Raised before a document is saved; a handler may cancel the save.</summary>
        event System.EventHandler<CancellableDocumentEventArgs> DocumentSaving;

        event System.EventHandler<DocumentEventArgs> DocumentSaved;

        /// <summary>Raised before a document is closed; a handler may cancel the close.</summary>
        event System.EventHandler<CancellableDocumentEventArgs> DocumentClosing;

        /// <summary>The editor of the open document, once it is created.</summary>
        Task<UiPath.Studio.Contracts.Desktop.IDocumentEditor> ResolveEditor(IDocument document);

        /// <summary>Adds a factory of documents (the kinds of files that it makes and opens).</summary>
        void RegisterFactory(IDocumentFactory factory);

        /// <summary>Raised when an open document's content changes.</summary>
        event System.EventHandler<DocumentEventArgs> DocumentModified;

        /// <summary>Raised, and awaited, before a document's file is opened.</summary>
        event UiPath.Shared.AsyncEventHandler<FileEventArgs> DocumentOpening;

        event UiPath.Shared.AsyncEventHandler<DocumentEventArgs> DocumentOpened;

        /// <summary>Raised when a document is closed.</summary>
        event UiPath.Shared.AsyncEventHandler<DocumentEventArgs> DocumentClosed;

        /// <summary>The editor of the open document; null when it has none.</summary>
        UiPath.Studio.Contracts.Desktop.IDocumentEditor GetEditor(IDocument document);

        event UiPath.Shared.AsyncEventHandler<ChangeEventArgs<IDocument>> ActiveDocumentChanged;

        /// <summary>The open documents of the type.</summary>
        System.Collections.Generic.IEnumerable<T> GetDocumentsOfType<T>() where T : IDocument;

        /// <summary>The kinds of files that the documents can open.</summary>
        System.Collections.Generic.IEnumerable<IOpenOption> GetOpenOptions();

        Task<IDocument> OpenAsync(OpenInformation openInformation);

        /// <summary>Creates the template's file (at its destination) and opens it; null when nothing was created.</summary>
        Task<IDocument> CreateNewAsync(IDocumentTemplate template);

        /// <summary>Asks the document to close (with <paramref name="force"/>, without asking to save it).</summary>
        void RequestClose(IDocument document, bool force);
    }

    public static class DocumentServiceExtensions
    {
        /// <summary>Asks the document to close; the user is asked to save it first.</summary>
        public static Task RequestClose(this IDocumentService documentService, IDocument document)
        {
            documentService.RequestClose(document, false);
            return Task.CompletedTask;
        }
    }

    /// <summary>A kind of file that the documents can open.</summary>
    public interface IOpenOption
    {
        bool CanHandlePath(string path);
    }
}
