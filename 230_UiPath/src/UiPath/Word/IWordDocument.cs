using System.Collections.Generic;
using System.Data;
using UiPath.Word.Windows.Models;

namespace UiPath.Word
{
    /// <summary>
    /// A Word document open in the application: the jobs of the Word activities.
    /// </summary>
    public interface IWordDocument : System.IDisposable
    {
        int Hwnd { get; }
        int Pid { get; }
        void ExportPdf(string path);
        void SaveAs(WordSaveAsType fileType, string filePath);
        string ReadText();
        bool PasteFromClipboardRelativeToDocument(Position position, PasteOptionType pasteOption);
        bool PasteFromClipboardRelativeToText(Position position, PasteOptionType pasteOption, string textToSearch);
        bool ReplaceText(string search, string replace, bool replaceAll = true);
        void WriteText(string text);
        void WriteLnText(string text);
        void InsertObjectRelativeToText(object obj, string search, Occurrence occurrenceOption, Position positionOption, int? occurrence);
        void InsertObjectRelativeToBookmark(object dt, string bookmarkName, Position positionOption);
        bool InsertHyperlinkRelativeToDocument(Position position, string textToDisplay, string address);
        bool InsertHyperlinkRelativeToText(Position position, string textToDisplay, string address, string textToSearchFor);
        void BringToFront();
        void SetActiveDocument();
    }

    /// <summary>
    /// The selection-level calls on the document that the designer makes.
    /// </summary>
    internal interface IWordDocumentInternal : IWordDocument
    {
        Dictionary<string, object> GetInfo();
        void InsertText(string text);
        DataTable GetSelectedTable(bool withColumnNames = true);
        void AppendToSelectedTable(DataTable sourceTable, int firstEmptyRowStarting);
        void InsertTable(DataTable sourceTable);
        void DeleteSelection();
        void Select(int selectionStart, int selectionEnd);
        int GetPageCount();
        int GetPageAt(int location);
        WordCellInfo GetFocusedCell();
        int GetVisiblePageNo();
        int GetSelectionStartPage();
        int GetSelectionEndPage();
        int GetSelectionStart();
        int GetSelectionEnd();
        IReadOnlyCollection<object> GetSelectedElements();
        void ExportToPdf(string fileName, int startPage, int endPage);
        bool IsSelectionInsideTable();
        void DeleteCurrentTable();
    }

    /// <summary>
    /// Opens or attaches to a Word document.
    /// </summary>
    public interface IWordDocumentFactory
    {
        IWordDocument Create(AttachMode attachMode);
    }
}
