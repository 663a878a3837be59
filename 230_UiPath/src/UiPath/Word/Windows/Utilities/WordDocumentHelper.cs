/*
 * Performs find-and-replace over a Word range after converting newlines in the replacement into
 * Word paragraph codes. ReplaceText resets a Find object and runs a single Execute call.
 * FindReplaceText calls it once on an unprotected document. On a protected document it walks the
 * editable regions reached from the range and stops at the first hit when only one replacement is
 * wanted.
 */
using System;

using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;

using Word = Microsoft.Office.Interop.Word;
using Range = Microsoft.Office.Interop.Word.Range;
using UiPath.Word.Properties;
using UiPath.Word.Utilities;

namespace UiPath.Word.Windows.Utilities
{
    internal static partial class WordDocumentHelper
    {
        /// <summary>
        /// "^p" is Word's paragraph-mark code in replace text; for example, "a\r\nb" on Windows
        /// becomes "a^pb", while a lone "\n" stays as it is.
        /// </summary>
        internal static string ReplaceAsciiNewLinesWithWordBreaks(string str)
        {
            return str.Replace(Environment.NewLine, "^p");
        }

        /// <summary>
        /// Clearing formatting on both the search and the replacement keeps earlier settings on the
        /// Find object from filtering matches; the result is Execute's found/not-found flag.
        /// </summary>
        internal static bool ReplaceText(Find find, string textToSearch, string replacement, bool replaceAll = true)
        {
            find.ClearFormatting();
            find.Format = false;
            find.Replacement.ClearFormatting();

            find.Replacement.Text = replacement;
            find.Text = textToSearch;
            find.Wrap = WdFindWrap.wdFindContinue;
 
            // Ten positional arguments are left missing, and the eleventh selects whether to
            // replace all matches or only one.
            return find.Execute(Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing,
                                Type.Missing, Type.Missing, Type.Missing, Type.Missing,        
                                replaceAll ? WdReplace.wdReplaceAll : WdReplace.wdReplaceOne);
        }


        internal static bool FindReplaceText(Document activeDocument, Range range, string textToSearch, string replacement, bool replaceAll = true)
        {
            bool replaced = false;
            replacement = ReplaceAsciiNewLinesWithWordBreaks(replacement);

            // An unprotected document needs only one Find over the whole range.
            if (activeDocument.ProtectionType == WdProtectionType.wdNoProtection)
            {
                using (range.Find.DisposeWithReleaseComObject(out Find find))
                    return ReplaceText(find, textToSearch, replacement, replaceAll);
            }
            else
            {
                bool localReplaced = false;

                Range? prevRange = null;

                // When GoToEditableRange yields null, there is nothing editable to search, so the
                // method returns false.
                using (range.GoToEditableRange().DisposeWithReleaseComObject(out Range? editable))
                {
                    if (editable is null)
                        return false;

                    // The walk ends when the next region starts where the first one did, or when
                    // none is found and the fallback to currentRangeStart ends it; for example,
                    // regions at 10, 50 and then 10 again give two passes.
                    int currentRangeStart = editable.Start;
                    int previousRangeStart = -1;
                    do
                    {
                        try
                        {
                            if (editable is null)
                                break;
                            // Keeps the region just searched so the finally block can release it
                            // once editable points to the next region.
                            prevRange = editable;

                            using (editable.Find.DisposeWithReleaseComObject(out Find find))
                            {
                                localReplaced = ReplaceText(find, textToSearch, replacement, replaceAll);
                                if (localReplaced)
                                    replaced = true;
                            }

                            // For a single replacement, the first region with a match ends the
                            // search.
                            if (!replaceAll && localReplaced)
                                return replaced;

                            // Collapsing to the end makes the next GoToEditableRange look beyond
                            // the region just searched.
                            editable.Collapse(WdCollapseDirection.wdCollapseEnd);
                            editable = editable.GoToEditableRange();
                            previousRangeStart = editable?.Start ?? currentRangeStart;
                        }
                        finally
                        {
                            // The old region is released only when editable now refers to a
                            // different object, so the range still in use stays alive.
                            if (!ReferenceEquals(prevRange, editable))
                                ComReleaseHelper.ReleaseComObject(prevRange);
                        }

                    } while (currentRangeStart != previousRangeStart);
                }

                // True when any editable region had a match.
                return replaced;
            }
        }
    }
}
