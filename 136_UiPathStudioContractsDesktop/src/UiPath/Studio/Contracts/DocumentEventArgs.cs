using System;

namespace UiPath.Studio.Contracts
{
    /// <summary>A document that was opened, created or closed.</summary>
    public class DocumentEventArgs : EventArgs
    {
        public DocumentEventArgs(IDocument document)
        {
            Document = document;
        }

        public IDocument Document { get; }
    }

    /// <summary>A document event whose handlers may cancel what is about to happen.</summary>
    public class CancellableDocumentEventArgs : DocumentEventArgs
    {
        public CancellableDocumentEventArgs(IDocument document) : base(document)
        {
        }

        public bool Cancel { get; set; }
    }
}
