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
}
