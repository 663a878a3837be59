namespace UiPath.Studio.Contracts.Desktop
{
    /// <summary>The editor of an open document, with its info bar.</summary>
    public interface IDocumentEditor : IInfoBarService
    {
        IDocument Document { get; }

        /// <summary>(Re)loads the document's content into the editor.</summary>
        void Load();

        /// <summary>Loads the document's content again from its file.</summary>
        void Reload();

        /// <summary>Lets go of the document's content (the counterpart of <see cref="Load"/>).</summary>
        void Unload();

        /// <summary>Closes the editor; false when it stays open (the user kept it).</summary>
        bool TryClose();
    }
}
