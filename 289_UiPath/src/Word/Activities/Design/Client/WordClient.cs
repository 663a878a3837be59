/*
 * Implements the design-time Word client on top of WordDocument. Each public call that takes a
 * window handle attaches to the document behind that window, performs one operation, and disposes
 * the attachment through using. Attaching runs through ExecuteInReadyStateHelper with a 15-second
 * timeout and reports failure as a WordException from the WordNotFound resource. Replacing,
 * appending and both PDF exports reject read-only documents first. ReplaceRange and AppendToTable
 * finish by calling GetSelection, so callers get a freshly read IWordRange rather than the one
 * they passed in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using UiPath.Shared;
using UiPath.Shared.Desktop;
using UiPath.Word.Activities.Design.Client.Contracts;
using UiPath.Word.Activities.Design.Client.Models;
using UiPath.Word.Properties;
using UiPath.Word.Windows.Models;
using UiPath.Word.Windows.Utilities;

namespace UiPath.Word.Activities.Design.Client
{
    /// <summary>
    /// Client to provide access to Word application.
    /// </summary>
    public sealed class WordClient : IWordClient
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="WordClient"/> class.
        /// </summary>
        public WordClient()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Milliseconds allowed for attaching to a document, that is 15 seconds.
        /// </summary>
        private const int FindDocumentTimeout = 15_000;

        #endregion

        #region Public Methods

        public IWordRange GetSelection(int windowHandle, bool includeElements = true)
        {
            using var word = FindWordDocument(windowHandle);

            // Selected items arrive untyped. Strings become text elements, and anything else is
            // cast to DataTable, so a null item becomes a table element with a null table. When
            // elements are not requested, an empty array keeps Elements non-null.
            var elements = includeElements
                                ? word.GetSelectedElements()
                                    .Select(x =>
                                            x switch
                                            {
                                                string text => CreateElement(text),
                                                _ => CreateElement((DataTable)x),
                                            })
                                    .ToList()
                                : (IReadOnlyList<IWordElement>)Array.Empty<IWordElement>();

            // The focused cell's row number is what AppendToTable later passes as its row.
            var cell = word.GetFocusedCell();

            return new WordRange
            {
                VisiblePageNumber = word.GetVisiblePageNo(),
                StartPageNumber = word.GetSelectionStartPage(),
                EndPageNumber = word.GetSelectionEndPage(),
                TotalPageCount = word.GetPageCount(),
                Elements = elements,
                SelectionStart = word.GetSelectionStart(),
                SelectionEnd = word.GetSelectionEnd(),
                FocusedRowNumber = cell.RowNumber,
                FocusedColumnNumber = cell.ColumnNumber,
            };
        }

        public IWordRange ReplaceRange(int windowHandle, IWordRange range, IEnumerable<IWordElement> elements)
        {
            // Only the range's SelectionStart and SelectionEnd are used here; its elements and
            // page numbers are ignored.
            using var word = FindWordDocument(windowHandle);
            // Read-only documents are rejected before anything is selected or deleted.
            CheckDocumentEditable(word);

            // select the range
            word.Select(range.SelectionStart, range.SelectionEnd);

            // delete the selection only if it is not empty
            if (range.SelectionStart != range.SelectionEnd)
            {
                // An empty range, such as start 10 and end 10, is a pure insertion point, so
                // nothing is deleted.
                word.DeleteSelection();
            }

            // at this point the selection must not contain a table, only insertion is allowed
            if (word.IsSelectionInsideTable())
            {
                // This check runs after the deletion, so the old content is already gone when the
                // exception is thrown.
                throw new WordException(UiPath_Word.UnexpectedSelectionInsideTable);
            }

            // The original start is kept so that, after the inserts, the selection can span from
            // here to wherever Word's selection end has moved.
            var initialSelectionStart = range.SelectionStart;

            foreach (var element in elements)
            {
                // Elements are handled in the given order. An element that implements neither
                // interface is skipped without error, and one implementing both is inserted twice,
                // as text and then as a table.
                if (element is IWordTextElement textElement)
                {
                    word.InsertText(textElement.Text);
                }

                if (element is IWordTableElement tableElement)
                {
                    word.InsertTable(tableElement.Table);
                }
            }

            // If the selection end is at 15 after five characters were inserted at 10, the range
            // 10 to 15 is reselected.
            var end = word.GetSelectionEnd();
            word.Select(initialSelectionStart, end);

            // GetSelection attaches again with its own handle lookup while this method's
            // attachment is held until it returns.
            return GetSelection(windowHandle);
        }

        public IWordRange AppendToTable(int windowHandle, IWordRange range, DataTable table)
        {
            // The passed range must hold exactly one element, and it must be a table. This is
            // checked before Word is contacted.
            if (range.Elements.Count != 1 || range.Elements[0] is not IWordTableElement)
            {
                throw new WordException(UiPath_Word.ExpectedSelectionInsideTable);
            }

            using var word = FindWordDocument(windowHandle);
            CheckDocumentEditable(word);

            // select the range's first cell
            word.Select(range.SelectionStart, range.SelectionStart);

            // The live document is checked again, because the stored range alone does not show
            // that its start is still inside a table.
            if (!word.IsSelectionInsideTable())
            {
                throw new WordException(UiPath_Word.ExpectedSelectionInsideTable);
            }

            // The row comes from the captured range's FocusedRowNumber, not from a fresh read of
            // the focused cell.
            word.AppendToSelectedTable(table, range.FocusedRowNumber);

            return GetSelection(windowHandle);
        }

        public void ExportToPdf(int windowHandle, string fileName, int startPage, int endPage)
        {
            using var word = FindWordDocument(windowHandle);

            // This overload, like the path-based one, refuses read-only documents.
            CheckDocumentEditable(word);

            word.ExportToPdf(fileName, startPage, endPage);
        }

        public void ExportToPdf(string docFilePath, string pdfFilePath, int startPage, int endPage)
        {
            // The document is opened hidden, without auto-save and without being created if
            // missing, and it is closed when the wrapper is disposed at the end of the method.
            var wordArguments = new WordArguments
            {
                Path = docFilePath,
                AutoSave = false,
                Visible = false,
                CloseDocumentOnDispose = true,
                CreateIfNotExists = false,
            };

            // CheckDocumentEditable takes the concrete WordDocument, hence the as-cast on the
            // factory result.
            using var word = WordDocumentFactory.CreateRuntimeWordDocument(wordArguments) as WordDocument;

            CheckDocumentEditable(word);

            word.ExportToPdf(pdfFilePath, startPage, endPage);
        }

        /// <summary>
        /// Element creation touches no Word window, so elements can be built before any document is
        /// attached.
        /// </summary>
        public IWordElement CreateElement(string text)
        {
            return new WordTextElement(text);
        }

        public IWordElement CreateElement(DataTable table)
        {
            return new WordTableElement(table);
        }

        public void Select(int windowHandle, int selectionStart, int selectionEnd)
        {
            using var word = FindWordDocument(windowHandle);

            // Selecting makes no editability check, so it also runs on read-only documents.
            word.Select(selectionStart, selectionEnd);
        }

        /// <summary>
        /// Reads the ReadOnly flag of the underlying document object and turns a true value into a
        /// WordException.
        /// </summary>
        private void CheckDocumentEditable(WordDocument document)
        {
            if (document.Document.ReadOnly)
            {
                throw new WordException(UiPath_Word.WordDocumentReadOnly);
            }
        }

        private WordDocument FindWordDocument(int windowHandle)
        {
            WordDocument result = null;

            // The helper receives an always-true readiness check, the attach action, an exception
            // factory and the timeout. The attached document is captured through the closure,
            // because the helper's own return value is not used.
            ExecuteInReadyStateHelper.ExecuteInReadyState<WordException>(
                () => true,
                () =>
                {
                    // Attaches by window handle with AutoSave off.
                    result = WordDocumentFactory.CreateDesignTimeWordDocument(new WordArguments { WindowHandle = windowHandle, AutoSave = false }, AttachMode.WindowHandle) as WordDocument;
                },
                _ => new WordException(UiPath_Word.WordNotFound),
                timeoutMilliseconds: FindDocumentTimeout);

            return result;
        }
    }

    #endregion
}
