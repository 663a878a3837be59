/*
 * Opens a Word file at design time, either starting Word or attaching to it, and brings its window
 * to the front; CloseDocumentOnDispose is false, so disposing the wrapper does not close the
 * document.
 */
using UiPath.Word.Windows.Utilities;

namespace UiPath.Word.Activities.Design.Services
{
    internal class WordFileService
    {
        internal void OpenWordFile(string filePath)
        {
            var document = WordDocumentFactory.CreateDesignTimeWordDocument(new WordArguments
            {
                Path = filePath,
                CreateIfNotExists = false,
                ReadOnly = false,
                CloseDocumentOnDispose = false
            }, AttachMode.StartOrAttach);

            (document as WordDocument)!.BringToFront();
        }
    }
}
