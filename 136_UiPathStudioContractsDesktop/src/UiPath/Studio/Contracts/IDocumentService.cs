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
    }
}
