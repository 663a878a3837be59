/*
 * A snapshot of a Word selection. It holds page numbers, the selection start and end offsets, the
 * focused table cell, and the text or table elements inside the selection.
 */
using System.Collections.Generic;

namespace UiPath.Word.Activities.Design.Client.Contracts
{
    public interface IWordRange
    {
        int VisiblePageNumber { get; }

        int StartPageNumber { get; }

        int EndPageNumber { get; }

        int TotalPageCount { get; }

        int SelectionStart { get; }

        int SelectionEnd { get; }

        int FocusedColumnNumber { get; }

        int FocusedRowNumber { get; }

        IReadOnlyList<IWordElement> Elements { get; }
    }
}
