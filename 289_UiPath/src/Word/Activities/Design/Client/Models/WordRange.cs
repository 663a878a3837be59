/*
 * Settable implementation of IWordRange, so that WordClient can fill a whole snapshot in one
 * object initializer.
 */
using System.Collections.Generic;
using UiPath.Word.Activities.Design.Client.Contracts;

namespace UiPath.Word.Activities.Design.Client.Models
{
    internal class WordRange : IWordRange
    {
        public int VisiblePageNumber { get; set; }

        public int StartPageNumber { get; set; }

        public int EndPageNumber { get; set; }

        public int TotalPageCount { get; set; }

        public int SelectionStart { get; set; }

        public int SelectionEnd { get; set; }

        public int FocusedColumnNumber { get; set; }

        public int FocusedRowNumber { get; set; }

        /// <summary>
        /// GetSelection never leaves this null: it uses an empty array when elements are not
        /// requested.
        /// </summary>
        public IReadOnlyList<IWordElement> Elements { get; set; }
    }
}
