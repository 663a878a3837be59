/*
 * Attaches to a Word document, either the one at a given path or any available document.
 */
namespace UiPath.Word.Activities.Design.Services.Helpers
{
    internal interface IWordDesignTimeHelper
    {
        IWordDocumentInternal AttachToSpecificDocument(string path);

        IWordDocumentInternal AttachToAnyDocument();
    }
}
