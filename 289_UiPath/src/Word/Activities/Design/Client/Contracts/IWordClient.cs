/*
 * Declares design-time operations on a Word window identified by its handle. They read the
 * selection, replace it or append to a table in it, export to PDF, and build text or table
 * elements. One PDF export overload takes a file path instead of a window.
 */
using System.Collections.Generic;
using System.Data;

namespace UiPath.Word.Activities.Design.Client.Contracts
{
    public interface IWordClient
    {
        IWordRange GetSelection(int windowHandle, bool includeElements = true);

        IWordRange ReplaceRange(int windowHandle, IWordRange range, IEnumerable<IWordElement> elements);

        IWordRange AppendToTable(int windowHandle, IWordRange range, DataTable table);

        void ExportToPdf(int windowHandle, string fileName, int startPage, int endPage);

        void ExportToPdf(string docFilePath, string pdfFilePath, int startPage, int endPage);

        void Select(int windowHandle, int selectionStart, int selectionEnd);

        IWordElement CreateElement(string text);

        IWordElement CreateElement(DataTable table);
    }
}
