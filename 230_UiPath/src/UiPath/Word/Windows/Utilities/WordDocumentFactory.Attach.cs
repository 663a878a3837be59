using Microsoft.Office.Interop.Word;
using UiPath.Shared;
using UiPath.Word.Utilities;

namespace UiPath.Word.Windows.Utilities
{
    internal partial class WordDocumentFactory
    {
        /// <summary>
        /// The open document whose full name is the arguments' path; without a path (and without a window handle),
        /// the active document.
        /// </summary>
        private bool TryAttachToDocumentByPath(WordComWrapper comApplication, AttachMode attachMode, out Document document)
        {
            document = null;
            if (string.IsNullOrEmpty(Arguments.Path))
            {
                if (Arguments.WindowHandle > 0 || comApplication.ComApp.Documents.Count == 0)
                {
                    return false;
                }
                document = comApplication.ComApp.ActiveDocument;
                return document != null;
            }

            var path = Arguments.Path.GetUsablePath();
            var documents = comApplication.ComApp.Documents;
            try
            {
                // Word's collections count from 1.
                for (var i = 1; i <= documents.Count; i++)
                {
                    var candidate = documents[i];
                    if (path.ArePathsTheSame(candidate.FullName))
                    {
                        document = candidate;
                        return true;
                    }
                    candidate.ReleaseComObject();
                }
            }
            finally
            {
                documents.ReleaseComObject();
            }
            return false;
        }

        /// <summary>
        /// The document shown in the window with the arguments' handle, when one is given.
        /// </summary>
        private bool TryAttachToDocumentByWindowHandle(WordComWrapper comApplication, out Document document)
        {
            document = null;
            if (Arguments.WindowHandle <= 0)
            {
                return false;
            }

            var windows = comApplication.ComApp.Windows;
            try
            {
                for (var i = 1; i <= windows.Count; i++)
                {
                    var window = windows[i];
                    try
                    {
                        if (window.Hwnd == Arguments.WindowHandle)
                        {
                            document = window.Document;
                            return true;
                        }
                    }
                    finally
                    {
                        window.ReleaseComObject();
                    }
                }
            }
            finally
            {
                windows.ReleaseComObject();
            }
            return false;
        }
    }
}
