/*
 * Attaches at design time to a Word document, either the one at a given path or the active one,
 * and wraps any failure in a WordException.
 */
using System;

using UiPath.Word.Properties;

using UiPath.Word.Windows.Utilities;

namespace UiPath.Word.Activities.Design.Services.Helpers
{
    /// <inheritdoc cref="IWordDesignTimeHelper"/>
    internal class WordDesignTimeHelper : IWordDesignTimeHelper
    {
        /// <inheritdoc />
        public IWordDocumentInternal AttachToSpecificDocument(string path)
        {
            try
            {
                // With CreateIfNotExists false, a missing file is not created. The as cast yields
                // null when the result does not implement IWordDocumentInternal, and callers must
                // handle that null.
                return WordDocumentFactory.CreateDesignTimeWordDocument(new WordArguments()
                {
                    Path = path,
                    CreateIfNotExists = false,
                    ReadOnly = false
                }, AttachMode.File) as IWordDocumentInternal;
            }
            catch (Exception e)
            {
                // The original exception is kept as the inner exception, and the message includes
                // the path that failed.
                throw new WordException(string.Format(UiPath_Word.WordApplicationScope_UiAutomationProvider_CannotAttachToDocument, path), e);
            }
        }

        /// <inheritdoc />
        public IWordDocumentInternal AttachToAnyDocument()
        {
            try
            {
                return WordDocumentFactory.CreateDesignTimeWordDocument(new WordArguments()
                {
                    CreateIfNotExists = false,
                    ReadOnly = false
                }, AttachMode.Active) as IWordDocumentInternal;
            }
            catch (Exception e)
            {
                throw new WordException(string.Format(UiPath_Word.WordApplicationScope_UiAutomationProvider_FailedToAttachToWord), e);
            }
        }
    }
}
