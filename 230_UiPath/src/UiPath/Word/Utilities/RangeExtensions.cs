/*
 * Places collapsed Word ranges relative to another range or to either end of the document, and
 * adds helpers for pasting a chart and for checking table and list state. At the document edges,
 * the before, start and after helpers fall back to GetStartOfDocumentRange or
 * GetEndOfDocumentRange. Those two read the bounds of the Content range inside a using scope and
 * then build the new range from the numbers.
 */
using Microsoft.Office.Interop.Word;
using System;
using UiPath.Word.Properties;
using UiPath.Word.Utilities;
using Range = Microsoft.Office.Interop.Word.Range;

namespace UiPath.Word.Utilities
{
    public static class RangeExtensions
    {
        /// <summary>
        /// Returns an empty range one character before the start. A range starting at 10 gives
        /// Range(9, 9), and one starting at 0 gives the document start instead of a negative
        /// position.
        /// </summary>
        public static Range GetRangeBefore(this Range range, Document document)
        {
            var rangeStart = range.Start;

            if (rangeStart != 0)
            {
                return document.Range(rangeStart - 1, rangeStart - 1);
            }
            else
            {
                return document.GetStartOfDocumentRange();
            }
        }

        /// <summary>
        /// Works like GetRangeBefore but collapses on the start itself, so a start of 10 gives
        /// Range(10, 10).
        /// </summary>
        public static Range GetStartOfRange(this Range range, Document document)
        {
            var rangeStart = range.Start;

            if (rangeStart != 0)
            {
                return document.Range(rangeStart, rangeStart);
            }
            else
            {
                return document.GetStartOfDocumentRange();
            }
        }

        /// <summary>
        /// Returns an empty range at the end of the given range. When that end equals Content.End -
        /// 1 (49 when Content.End is 50), the end-of-document helper builds the range instead.
        /// </summary>
        public static Range GetRangeAfter(this Range range, Document document)
        {
            int endOfDocumentMinus1;
            using (document.Content.DisposeWithReleaseComObject(out var documentRange))
            {
                endOfDocumentMinus1 = documentRange.End - 1;
            }

            if (range.End != endOfDocumentMinus1)
            {
                return document.Range(range.End, range.End);
            }
            else
            {
                return document.GetEndOfDocumentRange();
            }
        }

        public static Range GetEndOfDocumentRange(this Document document)
        {
            int endOfDocumentMinus1;
            using (document.Content.DisposeWithReleaseComObject(out var documentRange))
            {
                endOfDocumentMinus1 = documentRange.End - 1;
            }

            // Range is called with the same start and end, so the returned range is collapsed
            // just before the final paragraph mark.
            return document.Range(endOfDocumentMinus1, endOfDocumentMinus1);
        }

        /// <summary>
        /// The start is read from Content rather than fixed at zero.
        /// </summary>
        public static Range GetStartOfDocumentRange(this Document document)
        {
            int startOfDocument;
            using (document.Content.DisposeWithReleaseComObject(out var documentRange))
            {
                startOfDocument = documentRange.Start;
            }

            return document.Range(startOfDocument, startOfDocument);
        }

        /// <summary>
        /// Picture pastes an unlinked bitmap, LinkData pastes an inline OLE object linked to its
        /// source, and EmbedData uses a plain Paste. Every failure, including the
        /// unsupported-option exception thrown by default, leaves as a WordException about an
        /// unsupported chart on the clipboard, with the cause inside.
        /// </summary>
        internal static void PasteChart(this Range range, PasteOptionType pasteOption)
        {
            try
            {
                switch (pasteOption)
                {
                    case PasteOptionType.Picture:
                        range.PasteSpecial(
                            Link: false,
                            DisplayAsIcon: false,
                            DataType: WdPasteDataType.wdPasteBitmap);

                        break;

                    case PasteOptionType.LinkData:
                        range.PasteSpecial(
                            Link: true,
                            Placement: WdOLEPlacement.wdInLine,
                            DisplayAsIcon: false,
                            DataType: WdPasteDataType.wdPasteOLEObject);

                        break;

                    case PasteOptionType.EmbedData:
                        range.Paste();

                        break;

                    default:
                        throw new WordException(UiPath_Word.WordPasteFromClipboard_UnsuportedOperationExceptionMessage);
                }
            }
            catch (Exception ex)
            {
                throw new WordException(UiPath_Word.WordPasteFromClipboard_UnsupportedChartOnClipboard, ex);
            }
        }

        public static bool WithinTable(this Range range)
        {
            // Information returns an object, so anything other than a boxed true counts as outside
            // a table.
            return range.Information[WdInformation.wdWithInTable] is bool b && b;
        }

        /// <summary>
        /// Only these four numbering types give true; any other list type, such as bullets, gives
        /// false.
        /// </summary>
        public static bool IsNumberedList(this WdListType type)
        {
            return type switch
            {
                WdListType.wdListListNumOnly or WdListType.wdListMixedNumbering or WdListType.wdListOutlineNumbering or WdListType.wdListSimpleNumbering => true,
                _ => false,
            };
        }
    }
}
