/*
 * Counts how many wrappers share each Word Document, so that the document is closed only when the
 * last one lets go. WordDocWrapper registers its document with WordDocManager when built and
 * releases it once on Dispose. The manager keeps a count and a close flag for each document in a
 * static dictionary guarded by a lock.
 */
using Microsoft.Office.Interop.Word;
using System;
using UiPath.Word.Utilities;

namespace UiPath.Word.Windows.Utilities
{
    internal sealed class WordDocWrapper : IDisposable
    {
        private bool _disposed;
        public Document ComDoc { get; }

        public WordDocWrapper(Document document, bool closeOnDispose)
        {
            ComDoc = document;
            // Add ignores a null document, and so does Release later, so a wrapper around null
            // does nothing.
            WordDocManager.Add(document, closeOnDispose);
        }

        public void Dispose()
        {
            // Guards against a second release, which would lower the shared count twice.
            if (_disposed)
                return;

            WordDocManager.Release(ComDoc);
            _disposed = true;
            GC.SuppressFinalize(this);
        }
    }

    internal static class WordDocManager
    {
        internal static void Add(Document document, bool close)
        {
            if (document == null)
                return;

            lock (_syncLock)
            {
                if (_references.TryGetValue(document, out var data))
                {
                    data.count++;
                    // The flag is ORed: once any owner asks for closing, the last release closes
                    // the document even if other owners passed false.
                    data.close |= close;
                    _references[document] = data;
                }
                else
                {
                    _references.Add(document, new DocData { count = 1, close = close });
                }
            }
        }

        internal static void Release(Document document)
        {
            if (document == null)
                return;

            lock (_syncLock)
            {
                if (_references.TryGetValue(document, out var data))
                {
                    data.count--;
                    // With two owners the count is 2. The first release leaves 1 and keeps the
                    // entry; the second reaches 0, closes without saving if the flag is set, and
                    // removes the entry.
                    if (data.count > 0)
                    {
                        _references[document] = data;
                    }
                    else
                    {
                        if (data.close)
                        {
                            document.Close(false);
                        }

                        _references.Remove(document);
                    }

                    // Each release of a tracked document also releases one COM reference; a
                    // document that is not tracked is left alone.
                    document.ReleaseComObject();
                }
            }
        }

        private static readonly object _syncLock = new object();
        private static readonly System.Collections.Generic.Dictionary<Document, DocData> _references = new System.Collections.Generic.Dictionary<Document, DocData>();

        private class DocData
        {
            public int count;
            public bool close;
        }
    }
}
