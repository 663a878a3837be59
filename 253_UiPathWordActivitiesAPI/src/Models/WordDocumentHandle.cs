/*
 * Wraps a FileDocument so callers hold it only through IWordDocumentHandle, and WordOperations
 * casts the handle back to read Document. Disposing the handle disposes the wrapped document once,
 * and repeat calls return early.
 */
using System;
using Microsoft.CodeAnalysis;

namespace UiPath.Word.Activities.API.Models
{
    /// <summary>
    /// Instance of a document handle, returned by <see cref="UiPath.Word.Activities.API.IWordService.UseDocument(string, bool)"/>
    /// </summary>
    internal class WordDocumentHandle : IWordDocumentHandle, IDisposable
    {
        private readonly FileDocument _document;

        private bool _disposed;

        internal FileDocument Document
        {
            get
            {
                return _document;
            }
        }

        internal WordDocumentHandle(FileDocument document)
        {
            _document = document;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the explicit Dispose path releases _document; from the finalizer, the document may
        /// already have been finalized.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                _document.Dispose();
            }

            _disposed = true;
        }

        ~WordDocumentHandle()
        {
            Dispose(false);
        }
    }
}
