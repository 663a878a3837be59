/*
 * Wraps an Open XML presentation document so that disposing the handle disposes the document,
 * following the dispose pattern with a finalizer and a flag that makes repeated Dispose calls do
 * nothing.
 */
using System;

namespace UiPath.Presentations.Activities.API.Models
{
    internal class PresentationDocumentHandle : IPresentationDocumentHandle
    {
        private readonly IPptOpenXmlDocument _presentation;
        private bool _disposed = false;
        internal IPptOpenXmlDocument Presentation => _presentation;
        internal PresentationDocumentHandle(IPptOpenXmlDocument ppt)
        {
            this._presentation = ppt;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // Only the explicit Dispose call releases the document; the finalizer passes false
                // and leaves the managed document alone.
                _presentation.Dispose();
            }
            _disposed = true;
        }

        ~PresentationDocumentHandle()
        {
            Dispose(false);
        }
    }
}
