/*
 * Holds a Word Application COM reference and releases it once on Dispose, unless DisableComRelease
 * is set so that an outside owner keeps the object alive. Subclasses override Dispose(bool) to
 * change what releasing means.
 */
using Microsoft.Office.Interop.Word;
using System;
using UiPath.Word.Utilities;
using _Application = Microsoft.Office.Interop.Word._Application;

namespace UiPath.Word.Windows.Utilities
{
    internal class WordComWrapper : IDisposable
    {
        protected bool _disposed;

        public Application ComApp { get; }

        public bool DisableComRelease { get; set; }

        public WordComWrapper(Application application)
        {
            ComApp = application;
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

            // The COM reference is touched only on explicit disposal; a call with disposing false
            // just marks the wrapper disposed.
            if (disposing)
            {
                if (ComApp != null)
                {
                    if (!DisableComRelease)
                    {
                        ComApp.ReleaseComObject();
                    }                    
                }
            }

            _disposed = true;
        }
    }
}
