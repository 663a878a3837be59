using Microsoft.Office.Interop.Word;
using UiPath.Word.Properties;
using UiPath.Word.Utilities;

namespace UiPath.Word
{
    public partial class WordDocument
    {
        /// <summary>
        /// Puts the text in place of the bookmark's content. Word drops a bookmark whose text is replaced, so it is
        /// added again over the new text; an unknown bookmark is an error.
        /// </summary>
        public void WriteBookmark(string bookmarkName, string text)
        {
            using (Document.Bookmarks.DisposeWithReleaseComObject(out var bookmarks))
            {
                if (!bookmarks.Exists(bookmarkName))
                {
                    throw new WordException(string.Format(UiPath_Word.BookmarkNotFound, bookmarkName));
                }

                using (bookmarks[bookmarkName].DisposeWithReleaseComObject(out var bookmark))
                using (bookmark.Range.DisposeWithReleaseComObject(out var range))
                {
                    range.Text = text ?? string.Empty;
                    object bookmarkRange = range;
                    bookmarks.Add(bookmarkName, ref bookmarkRange).ReleaseComObject();
                }
            }
            AutoSaveDocument();
        }

        /// <summary>
        /// Inserts the object before, after or in place of the bookmark's range (the bookmark's own positions are
        /// those of the text search); an unknown bookmark is an error.
        /// </summary>
        private void InsertObjectAtBookmark(object obj, Document document, string bookmarkName, Position positionOption)
        {
            using (document.Bookmarks.DisposeWithReleaseComObject(out var bookmarks))
            {
                if (!bookmarks.Exists(bookmarkName))
                {
                    throw new WordException(string.Format(UiPath_Word.BookmarkNotFound, bookmarkName));
                }

                using (bookmarks[bookmarkName].DisposeWithReleaseComObject(out var bookmark))
                {
                    InsertObjectAtRangeWithOption(obj, document, bookmark.Range, positionOption);
                }
            }
        }
    }
}
