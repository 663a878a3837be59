/*
 * Wraps one Word document reached through COM interop and offers reading, writing, search-based
 * pasting and inserting, text replacement, table, selection, page and export operations on it.
 * Each operation gets the COM objects it needs (ranges, finds, tables, selections), mostly inside
 * using blocks built with DisposeWithReleaseComObject or WdObject, so each object is released when
 * its block ends. Many editing methods end by calling AutoSaveDocument, which saves only when
 * auto-save is on and the document is not read-only. The application and document wrappers are
 * shared by every member, and disposal saves and then releases both of them a single time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Microsoft.Office.Interop.Word;
using UiPath.Shared.Activities.Business;
using UiPath.Shared.Desktop;
using UiPath.Shared.Text;
using UiPath.Word.Properties;
using UiPath.Word.Utilities;
using UiPath.Word.Windows.Models;
using UiPath.Word.Windows.Utilities;
using Range = Microsoft.Office.Interop.Word.Range;

namespace UiPath.Word
{
    /// <summary>
    /// Class for handling a wordDocument in the App context
    /// </summary>
    public partial class WordDocument : IWordDocumentInternal, IWordDocument, IDisposable, IRuntimeUiAutomationProvider
    {
        /// <summary>
        /// Set once Dispose(bool) has run, so a later call from Dispose or from the finalizer
        /// returns without releasing the wrappers a second time.
        /// </summary>
        bool _disposed;

        /// <summary>
        /// Wrapper over the Word application. Hwnd, Pid, SaveAs and BringToFront reach the
        /// application through it. ReleaseComObjects disposes it and sets it to null, so those
        /// members cannot be used after disposal.
        /// </summary>
        WordComWrapper _app;

        /// <summary>
        /// Wrapper over the COM document, built with the CloseDocumentOnDispose flag from the
        /// arguments. The Document property reads through it, and it is set to null after release.
        /// </summary>
        WordDocWrapper _document;

        /// <summary>
        /// Options captured at construction. Their AutoSave and ReadOnly flags together decide
        /// whether AutoSaveDocument writes anything.
        /// </summary>
        private readonly WordArguments _arguments;

        /// <summary>
        /// Raw COM document used by nearly every member. It dereferences _document, so it is only
        /// valid before Dispose nulls the wrapper.
        /// </summary>
        internal Document Document
        {
            get
            {
                return _document.ComDoc;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WordDocument" /> class.
        /// </summary>
        /// <param name="app">The application instance.</param>
        /// <param name="document">The document.</param>
        /// <param name="arguments">The word arguments</param>
        
        internal WordDocument(WordComWrapper app, Document document, WordArguments arguments)
        {
            _app = app;
            // The wrapper is handed the CloseDocumentOnDispose flag here, and the wrapper itself
            // is disposed later in ReleaseComObjects.
            _document = new WordDocWrapper(document, arguments.CloseDocumentOnDispose);
            _arguments = arguments;
        }

        /// <summary>
        /// Hwnd of the application
        /// </summary>
        public int Hwnd
        {
            get
            {
                // Reads the handle of the application's active window, which is the window of
                // whichever document Word currently has active.
                return _app.ComApp.ActiveWindow.Hwnd;
            }
        }

        /// <summary>
        /// Process ID of the application
        /// </summary>
        public int Pid
        {
            get
            {
                int pid;
                // GetWindowThreadProcessId returns a thread id and writes the owning process id to
                // the out parameter. A non-positive return is treated as failure and reported as
                // pid 0.
                if (NativeMethods.GetWindowThreadProcessId(_app.ComApp.ActiveWindow.Hwnd, out pid) <= 0)
                    return 0;

                return pid;
            }
        }

        /// <summary>
        /// Runs from Dispose. The inner finally releases the wrappers even when the auto-save
        /// throws, and the outer catch only traces the error, so disposal (including the finalizer
        /// path) does not throw.
        /// </summary>
        private void ReleaseDocument()
        {
            try
            {
                try
                {
                    AutoSaveDocument();
                }
                finally
                {
                    ReleaseComObjects();
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.ToString());
            }
        }
        /// <summary>
        /// Saves the active document to Portable Document Format
        /// </summary>
        /// <param name="path">The file to save at</param>
        
        public void ExportPdf(string path)
        {
            // DirectoryInfo is used only to resolve the full path and to tell whether the path
            // names an existing directory. A relative name such as "out.pdf" resolves against the
            // current directory, and both an existing file and a new path pass the check.
            var fi = new DirectoryInfo(path);
            var filePath = fi.FullName;

            // An existing directory cannot be the target of the PDF, so it is rejected with
            // InvalidPathException before Word is asked to save.
            if (fi.Exists && fi.Attributes.HasFlag(FileAttributes.Directory))
                throw new WordException(string.Format(UiPath_Word.InvalidPathException, path));

            Document.SaveAs(filePath, WdSaveFormat.wdFormatPDF);
        }

        /// <summary>
        /// Saves the active document to the specified file type.
        /// </summary>
        /// <param name="fileType">The file type</param>
        /// <param name="filePath">The file path</param>
        
        public void SaveAs(WordSaveAsType fileType, string filePath)
        {
            // The current alert level is kept so that Word's prompts (such as overwrite
            // confirmations) are silenced only for this save.
            var initialAlertLevel = _app.ComApp.DisplayAlerts;

            try
            {
                _app.ComApp.DisplayAlerts = WdAlertLevel.wdAlertsNone;
                // GetWdSaveFormat turns the WordSaveAsType value into the interop save format
                // passed to SaveAs.
                Document.SaveAs(filePath, fileType.GetWdSaveFormat());
            }
            finally
            {
                // Restores the alert level from the finally block, so it comes back even when
                // SaveAs throws.
                _app.ComApp.DisplayAlerts = initialAlertLevel;
            }
        }

        /// <summary>
        /// Returns the text of the document
        /// </summary>
        /// <returns>Text of the document</returns>
        
        public string ReadText()
        {
            // Builds the result by appending each paragraph's range text. That text still ends
            // with the paragraph mark, so paragraphs stay separated in the output. For example, a
            // numbered paragraph "Apples" whose list string is "1." contributes "1. Apples"
            // followed by its mark.
            var compiledText = string.Empty;

            using (WdObject(() => Document.Paragraphs, out Paragraphs paragraphs))
            {
                // Word collections are 1-based, so the index runs from 1 to Count inclusive.
                for (int i = 1; i <= paragraphs.Count; i++)
                {
                    // The paragraph, its range and its list format are each scoped with using var,
                    // so all three are released at the end of every iteration rather than piling
                    // up until the method returns.
                    using var wordObject = WdObject(() => paragraphs[i], out Paragraph paragraph);

                    using var rangeObject = paragraph.Range.DisposeWithReleaseComObject(out Range range);
                    
                    string text = range.Text;

                    using var format = range.ListFormat.DisposeWithReleaseComObject(out ListFormat listFormat);
                    // Only list types that IsNumberedList accepts get their list label and a space
                    // prepended. Every other paragraph contributes its text unchanged.
                    if(listFormat.ListType.IsNumberedList())
                        text = listFormat.ListString + " " + text;

                    compiledText += text;
                }
            }

            return compiledText;
        }

        /// <summary>
        /// Used to paste the content of the clipboard to a certain document position
        /// </summary>
        /// <param name="position">The position where the content will be pasted</param>
        /// <param name="pasteOption">Option which will</param>
        
        public bool PasteFromClipboardRelativeToDocument(Position position, PasteOptionType pasteOption)
        {
            // Only Start and End are accepted. Any other Position throws before anything is pasted
            // and before any save, and the method otherwise always returns true.
            switch (position)
            {
                case Position.Start:
                    // A collapsed range at the document start receives the paste. It is released
                    // when the using ends.
                    using (Document.GetStartOfDocumentRange().DisposeWithReleaseComObject(out Range range))
                        range.PasteChart(pasteOption);
                    break;
                case Position.End:
                    using (Document.GetEndOfDocumentRange().DisposeWithReleaseComObject(out Range rangeEnd))
                        rangeEnd.PasteChart(pasteOption);
                    break;
                default:
                    throw new WordException(UiPath_Word
                        .WordPasteFromClipboard_UnsuportedOperationExceptionMessage);
            }

            // Saves once after the single paste, if auto-save allows it.
            AutoSaveDocument();

            return true;
        }

        /// <summary>
        /// Used to paste the content of the clipboard to a certain position relative to a match for the specified text inside the document
        /// </summary>
        /// <param name="position">The position where the content will be pasted</param>
        /// <param name="pasteOption">Option which will</param>
        /// <param name="textToSearch">The text present in the document and relative to which the content will be pasted</param>
        
        public bool PasteFromClipboardRelativeToText(Position position, PasteOptionType pasteOption, string textToSearch)
        {
            // Searches repeatedly over a range that begins as the whole main content. A successful
            // Execute moves the searched range onto the match, and after each paste the range is
            // usually replaced by the range after the match, so the next search continues onward.
            // The loop stops when Execute finds nothing, and hasChanges records whether at least
            // one paste happened.
            bool hasChanges = false;
            bool found = false;

            // Holds the range object an iteration starts with, so the finally block can release it
            // once dRange has been reassigned to a new range.
            Range lastRangeUsed = null;
            using var documentRange = Document.Content.DisposeWithReleaseComObject(out Range dRange);
            do
            {
                try
                {
                    lastRangeUsed = dRange;

                    using var findObj = dRange.Find.DisposeWithReleaseComObject(out Find find);
                    find.ClearFormatting();
                    // Positional Find.Execute arguments: the search text, MatchWholeWord true,
                    // Forward true, Format false and wdReplaceNone. The call therefore only
                    // locates whole-word matches and leaves the text unchanged.
                    found = find.Execute(
                        textToSearch,
                        Type.Missing,
                        true,
                        Type.Missing,
                        Type.Missing,
                        Type.Missing,
                        true,
                        Type.Missing,
                        false,
                        Type.Missing,
                        Type.Missing,
                        Type.Missing,
                        Type.Missing,
                        Type.Missing,
                        WdReplace.wdReplaceNone
                    );

                    // Inside a do-while, continue jumps to the condition. Because found is false,
                    // the loop ends, and the finally block still runs.
                    if (!found)
                        continue;

                    switch (position)
                    {
                        // Pasting into the matched range puts the clipboard content in place of
                        // the matched text. The search then resumes after that range.
                        case Position.Replace:
                            dRange.PasteChart(pasteOption);
                            dRange = dRange.GetRangeAfter(Document);
                            break;
                        // Pastes at the collapsed start of the match, leaving the matched text in
                        // place, and then continues after the match.
                        case Position.Before:
                            using (dRange.GetStartOfRange(Document).DisposeWithReleaseComObject(out Range rangeBefore))
                                rangeBefore.PasteChart(pasteOption);
                            dRange = dRange.GetRangeAfter(Document);
                            break;
                        // Pastes into the range that follows the match. In this case dRange is not
                        // reassigned.
                        case Position.After:
                            using (dRange.GetRangeAfter(Document).DisposeWithReleaseComObject(out Range rangeAfter))
                                rangeAfter.PasteChart(pasteOption);
                            break;
                        default:
                            throw new WordException(UiPath_Word
                                .WordPasteFromClipboard_UnsuportedOperationExceptionMessage);
                    }
                    hasChanges = true;
                }
                finally
                {
                    if (lastRangeUsed != dRange)
                        lastRangeUsed.ReleaseComObject();
                }
            } while (found);

            // Saves once after all matches are handled, and also when nothing was found.
            AutoSaveDocument();

            return hasChanges;
        }

        /// <summary>
        /// Replaces the text of the first occurrence of a text with another specified text.
        /// </summary>
        /// <param name="search">The old text.</param>
        /// <param name="replace">The new text.</param>
        /// <param name="replaceAll">Indicates whether to replace all the occurrences of the text</param>
        /// <returns>True if a change was applied.</returns>
        
        public bool ReplaceText(string search, string replace, bool replaceAll = true)
        {
            // Searches four areas in a fixed order: every header kind of every section, the main
            // content, the document's shapes (recursing into groups), and then every footer kind
            // of every section. hasChanges ORs together the results of
            // WordDocumentHelper.FindReplaceText. When replaceAll is false, the first area that
            // reports a change triggers a save and an immediate return of true.
            bool hasChanges = false;
            // Every value of WdHeaderFooterIndex is fetched once and indexed by the array's own
            // bounds, so each header and footer kind of a section is visited.
            Array headerFooterIndices = Enum.GetValues(typeof(WdHeaderFooterIndex));

            int indicesStartIndex = headerFooterIndices.GetLowerBound(0);
            int indicesEndIndex = headerFooterIndices.GetUpperBound(0);

            // Search in headers of the document's sections
            using (ComUtils.ExecuteWithRetry(() => Document.Sections, out Sections sections))
            {
                // Sections are 1-based.
                for (int i = 1; i <= sections.Count; i++)
                {
                    for (int j = indicesStartIndex; j <= indicesEndIndex; j++)
                    {
                        WdHeaderFooterIndex headerFooterIndex = (WdHeaderFooterIndex)headerFooterIndices.GetValue(j);

                        // The section, its headers collection and the chosen header are fetched
                        // again for each header kind and released at the end of each inner
                        // iteration.
                        using var sectionObj = WdObject(() => sections[i], out Microsoft.Office.Interop.Word.Section section);
                        using var headersObj = section.Headers.DisposeWithReleaseComObject(out HeadersFooters headers);
                        using var headerObj = headers[headerFooterIndex].DisposeWithReleaseComObject(out HeaderFooter header);
                        // IsEmpty skips headers that do not exist or that hold nothing. If that
                        // check itself throws, IsEmpty returns false and the header is still
                        // searched.
                        if (IsEmpty(header))
                            continue;

                        using var rangeObj = header.Range.DisposeWithReleaseComObject(out Range range);
                        hasChanges |= WordDocumentHelper.FindReplaceText(Document, range, search, replace, replaceAll);
                        // hasChanges holds results gathered so far, so with replaceAll false the
                        // method returns as soon as any change has been made.
                        if (hasChanges && !replaceAll)
                        {
                            AutoSaveDocument();
                            return true;
                        }
                    }
                }
            }

            // Search in document content
            using (Document.Content.DisposeWithReleaseComObject(out Range range))
            {
                // Document.Content covers only the main text story, which is why headers, footers
                // and shapes need their own passes.
                hasChanges |= WordDocumentHelper.FindReplaceText(Document, range, search, replace, replaceAll);
                if (hasChanges && !replaceAll)
                {
                    AutoSaveDocument();
                    return true;
                }
            }

            // Search in shapes
            using (ComUtils.ExecuteWithRetry(() => Document.Shapes, out Shapes shapes))
            {
                // Shapes are 1-based. Each shape goes through SearchInShape, which handles both
                // grouped and single shapes.
                for(var i = 1; i <= shapes.Count; i++)
                {
                    using var shapeObj = WdObject (() => shapes.Item(i), out var shape);
                    hasChanges |= SearchInShape(shape);
                    if (hasChanges && !replaceAll)
                    {
                        AutoSaveDocument();
                        return true;
                    }
                }
            }

            // Local function that captures search, replace and replaceAll. For a group it recurses
            // into each member, so groups nested at any depth are searched. For any other shape it
            // searches the text frame's range. With replaceAll false it returns true at the first
            // change.
            bool SearchInShape(Microsoft.Office.Interop.Word.Shape shape)
            {
                bool found = false;

                // A group is searched only through its members, each fetched by 1-based index and
                // released after its recursive call.
                if (shape.Type == Microsoft.Office.Core.MsoShapeType.msoGroup)
                {
                    using var groupsObj = shape.GroupItems.DisposeWithReleaseComObject(out GroupShapes groups);
                    for (var i = 1; i <= groups.Count; i++)
                    {
                        using var shapeObj = WdObject(() => groups.Item(i), out var shg);
                        found |= SearchInShape(shg);
                        if (found && !replaceAll)
                            return true;
                    }
                }
                else
                {
                    using var textFrameObj = shape.TextFrame.DisposeWithReleaseComObject(out TextFrame textFrame);
                    // HasText is an integer in the interop model, where nonzero means text is
                    // present. Shapes with no frame or no text are skipped.
                    if (textFrame != null && textFrame.HasText != 0)
                    {
                        using var rangeObj = textFrame.TextRange.DisposeWithReleaseComObject(out Range range);
                        found |= WordDocumentHelper.FindReplaceText(Document, range, search, replace, replaceAll);
                        if(found && !replaceAll)
                            return true;
                    }
                }

                return found;
            }

            // Search in footers of the document's sections
            using (ComUtils.ExecuteWithRetry(() => Document.Sections, out Sections sections))
            {
                // Footers are handled exactly like headers: each section and each footer kind,
                // with empty ones skipped and an early return when replaceAll is false.
                for (int i = 1; i <= sections.Count; i++)
                {
                    for (int j = indicesStartIndex; j <= indicesEndIndex; j++)
                    {
                        WdHeaderFooterIndex footerIndex = (WdHeaderFooterIndex)headerFooterIndices.GetValue(j);

                        using var sectionObj = WdObject(() => sections[i], out Microsoft.Office.Interop.Word.Section section);
                        using var footersObj = section.Footers.DisposeWithReleaseComObject(out HeadersFooters footers);
                        using var footerObj = footers[footerIndex].DisposeWithReleaseComObject(out HeaderFooter footer);
                        if (IsEmpty(footer))
                            continue;

                        using var rangeObj = footer.Range.DisposeWithReleaseComObject(out Range range);
                        hasChanges |= WordDocumentHelper.FindReplaceText(Document, range, search, replace, replaceAll);
                        if (hasChanges && !replaceAll)
                        {
                            AutoSaveDocument();
                            return true;
                        }
                    }
                }
            }

            // Reached when replaceAll is true, or when no area reported a change. It saves once
            // and returns the OR of every area's result, which is false if nothing matched
            // anywhere.
            AutoSaveDocument();

            return hasChanges;
        }

        /// <summary>
        /// Writes text in the document, after the selection
        /// </summary>
        /// <param name="text">The text to write in word</param>
        
        public void WriteText(string text)
        {
            // Used to get the active selection end
            object wdcharacter = WdUnits.wdStory;
            object extend = WdMovementType.wdMove;
            // EndKey with the story unit and wdMove collapses the selection at the end of the main
            // story. TypeText therefore appends at the end of the document, whatever was selected
            // before.
            Document.ActiveWindow.Selection.EndKey(ref wdcharacter, ref extend);

            // Typing goes through the window's Selection, so the inserted text takes the
            // formatting at the insertion point.
            Document.ActiveWindow.Selection.TypeText(text);
            AutoSaveDocument();
        }

        /// <summary>
        /// Writes text in the document, after the selection
        /// Before it writes the text a new line is added
        /// </summary>
        /// <param name="text">The text to write in word</param>
        
        public void WriteLnText(string text)
        {
            // Used to get the active selection end
            object wdcharacter = WdUnits.wdStory;
            object extend = WdMovementType.wdMove;
            // Same move to the end of the story as WriteText, so the new paragraph is always added
            // at the end of the document.
            Document.ActiveWindow.Selection.EndKey(ref wdcharacter, ref extend);

            // The paragraph mark is typed before the text, so the text starts on a new paragraph.
            // In an empty document this leaves a blank first paragraph.
            Document.ActiveWindow.Selection.TypeParagraph();
            Document.ActiveWindow.Selection.TypeText(text);
            AutoSaveDocument();
        }

        /// <summary>
        /// Embeds the image (not linked, saved with the document) at the given range. The path is
        /// combined with the current working directory, and Path.Combine returns imagePath
        /// unchanged when it is rooted, so absolute paths still work. Each call also auto-saves.
        /// </summary>
        private void InsertPictureAtRange(string imagePath, Document document, Range range)
        {
            var linkToFile = false;
            var saveWithDocument = true;
            var missing = range;

            var localPath = Directory.GetCurrentDirectory();
            document.InlineShapes.AddPicture(Path.Combine(localPath, imagePath), linkToFile, saveWithDocument, missing);
            AutoSaveDocument();
        }

        /// <summary>
        /// Puts the picture at picturePath in place of the first inline picture whose alternative text matches the
        /// pattern (wildcards * and ?); the new picture keeps that alternative text. False when none matches.
        /// </summary>
        public bool ReplacePicture(string altTextPattern, string picturePath)
        {
            // Walks the inline shapes by 1-based index and stops at the first one whose
            // alternative text matches the pattern. Only that shape is replaced, and later matches
            // are left untouched.
            using (Document.InlineShapes.DisposeWithReleaseComObject(out var shapes))
            {
                for (var i = 1; i <= shapes.Count; i++)
                {
                    using (shapes[i].DisposeWithReleaseComObject(out var shape))
                    {
                        var altText = shape.AlternativeText;
                        // TextMatcher.IsWildcardMatch decides the match, so for example the
                        // pattern "logo*" accepts the alternative text "logo-header". A shape that
                        // does not match is released by its using when continue leaves the block.
                        if (!TextMatcher.IsWildcardMatch(altTextPattern, altText))
                            continue;

                        // The shape's range is taken before Delete, so the new picture is anchored
                        // where the old one stood.
                        using (shape.Range.DisposeWithReleaseComObject(out var range))
                        {
                            shape.Delete();
                            object linkToFile = false;
                            object saveWithDocument = true;
                            object at = range;
                            // The interop AddPicture signature takes its optional arguments by ref
                            // as object, hence the boxed locals. The picture is embedded rather
                            // than linked, and its path is resolved against the current directory.
                            using (shapes.AddPicture(Path.Combine(Directory.GetCurrentDirectory(), picturePath), ref linkToFile, ref saveWithDocument, ref at).DisposeWithReleaseComObject(out var picture))
                            {
                                // Copies the old alternative text onto the new picture, so the
                                // same pattern still finds it later.
                                picture.AlternativeText = altText;
                            }
                        }
                        // Saves and returns true straight after the first replacement.
                        AutoSaveDocument();
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Inserts an Object relative to a matched part of the Word Document text
        /// </summary>
        /// <param name="obj">The to be inserted image</param>
        /// <param name="search">The text the document will be searched for</param>
        /// <param name="occurrenceOption">The amount of occurrences of the text in the documnet for
        ///which the position will be specified</param>
        /// <param name="positionOption">The position the item will be inserted relative to the
        ///text of the matched occurrences</param>
        /// <param name="occurrence">The specific occurance from which the image will be inserted relative
        ///to that occurance text of the document text</param>
        
        public void InsertObjectRelativeToText(object obj, string search, Occurrence occurrenceOption, Position positionOption, int? occurrence)
        {
            // With an empty search text, no search happens and the position alone decides the
            // place: Start and End use the document edges.
            if (string.IsNullOrEmpty(search))
            {
                // Replacing every occurrence of empty text is refused with a trace warning, and
                // the document is left unchanged.
                if (occurrenceOption == Occurrence.All && positionOption == Position.Replace)
                {
                    System.Diagnostics.Trace.TraceWarning("Can not replace empty text when Occurrence option is All and Position option is Replace.");
                    return;
                }

                Range range = null;
                if (positionOption == Position.Start)
                    range = Document.GetStartOfDocumentRange();

                if (positionOption == Position.End)
                    range = Document.GetEndOfDocumentRange();

                using (range.DisposeWithReleaseComObject())
                    InsertObjectAtRange(obj, Document, range);

                AutoSaveDocument();
                return;
            }

            // Sets up Find on the content range: forward, whole words only, no formatting and an
            // empty replacement. Together with wdReplaceNone, each Execute only locates the next
            // match and moves documentRange onto it.
            using var documentContentObj = Document.Content.DisposeWithReleaseComObject(out Range documentRange);
            Range lastRangeUsed = documentRange;
            using var findObj = documentRange.Find.DisposeWithReleaseComObject(out Find find);
            find.Format = false;
            find.ClearFormatting();
            find.Forward = true;
            find.Text = search;
            find.MatchWholeWord = true;

            using var replacementObj = find.Replacement.DisposeWithReleaseComObject(out Replacement replacement);
            replacement.ClearFormatting();
            replacement.Text = string.Empty;

            object replaceType = WdReplace.wdReplaceNone;
            // Counts matches 1-based for Occurrence.Specific.
            int occurrenceIndex = 0;
            bool found = false;
            // First search. find.Found reports its result for each branch below.
            find.Execute(replace: replaceType);

            // First inserts relative to the first match, or throws TextNotFound when there is
            // none.
            if (occurrenceOption == Occurrence.First)
            {
                if (find.Found)
                    InsertObjectAtRangeWithOption(obj, Document, documentRange, positionOption);
                else
                    throw new WordException(UiPath_Word.TextNotFound);
                
                return;
            }

            // Specific counts matches and inserts at the requested one. With occurrence 3, the
            // third match triggers the insert and return. With fewer matches than requested,
            // TextNotFound is thrown. When occurrence is null, no comparison succeeds, no
            // exception is thrown, and execution reaches the loop below with find.Found already
            // false.
            if (occurrenceOption == Occurrence.Specific)
            {
                while (find.Found)
                {
                    occurrenceIndex++;

                    if (occurrence == occurrenceIndex)
                    {
                        InsertObjectAtRangeWithOption(obj, Document, documentRange, positionOption);
                        return;
                    }

                    find.Execute(replace: replaceType);
                }

                if (occurrenceIndex < occurrence)
                    throw new WordException(UiPath_Word.TextNotFound);
            }
            
            // For the remaining options every match is collected first. documentRange is moved by
            // each Execute, so it cannot itself be kept as a record of a match.
            List<Range> ranges = new List<Range>();

            while (find.Found)
            {
                found = true;

                // Copying Start and End into a new Range gives a range that stays put while
                // documentRange keeps moving.
                var range = Document.Range(documentRange.Start, documentRange.End);
                
                // Save frange
                ranges.Add(range);

                find.Execute(replace: replaceType);
                // After the loop, lastRangeUsed holds the copy of the final match, or the content
                // range if nothing matched.
                lastRangeUsed = range;
            }
            
            // Any option other than Last (All, or Specific arriving here) inserts at every saved
            // match in document order.
            if (occurrenceOption != Occurrence.Last)
            {
                for (var i = 0; i < ranges.Count; i++)
                    InsertObjectAtRangeWithOption(obj, Document, ranges[i], positionOption);

                return;
            }

            // Last inserts only at the final match and throws TextNotFound when nothing matched.
            if (occurrenceOption == Occurrence.Last)
            {
                if (found)
                    InsertObjectAtRangeWithOption(obj, Document, lastRangeUsed, positionOption);
                else
                    throw new WordException(UiPath_Word.TextNotFound);
            }

            // Releases the copied match ranges once the Last insert is done.
            for (var i = 0; i < ranges.Count; i++)
                ranges[i].ReleaseComObject();
        }

        /// <summary>
        /// Moves from the match to the adjacent range for Before and After via the range
        /// extensions. For Replace it clears the matched text so the object takes its place, and
        /// any other position inserts at the range as given. The chosen range is released after the
        /// insert, followed by an auto-save.
        /// </summary>
        private void InsertObjectAtRangeWithOption(object obj, Document document, Range range, Position option)
        {
            switch (option)
            {
                case Position.Before:
                    range = range.GetRangeBefore(document);
                    break;
                case Position.After:
                    range = range.GetRangeAfter(document);
                    break;
                case Position.Replace:
                    range.Text = string.Empty;
                    break;
            }

            using (range.DisposeWithReleaseComObject())
                InsertObjectAtRange(obj, document, range);

            AutoSaveDocument();
        }

        /// <summary>
        /// A DataTable is inserted as a table and a string is taken as an image path. Any other
        /// type is silently ignored.
        /// </summary>
        private void InsertObjectAtRange(object obj, Document document, Range range)
        {
            if (obj is DataTable dt)
            {
                WordDocumentHelper.InsertDataTableAtRange(dt, document, range);
            }


            if (obj is string path)
            {
                InsertPictureAtRange(path, document, range);
            }
        }

        /// <summary>
        /// Inserts an Object relative to a Bookmark in the Word Document
        /// </summary>
        /// <param name="dt">The to be inserted image</param>
        /// <param name="bookmarkName">The name of the bookmark</param>
        /// <param name="positionOption">The position the image will be inserted relative to the bookmark</param>
        
        public void InsertObjectRelativeToBookmark(object dt, string bookmarkName, Position positionOption)
        {
            // An empty bookmark name means insertion at the document Start or End. Otherwise
            // InsertObjectAtBookmark places the object relative to the named bookmark.
            if (string.IsNullOrEmpty(bookmarkName))
            {
                Range range = null;
                if (positionOption == Position.Start)
                {
                    // Gets the collapsed range at the very beginning of the document.
                    range = Document.GetStartOfDocumentRange();

                    // Insert Table at 2nd page if 1st page is occupied any row in a Table
                    if (range.WithinTable())
                        range.InsertBreak(WdBreakType.wdColumnBreak);
                }

                // End uses the collapsed range at the end of the document.
                if (positionOption == Position.End)
                    range = Document.GetEndOfDocumentRange();

                using var rangeObj = range.DisposeWithReleaseComObject();
                InsertObjectAtRange(dt, Document, range);
            }

            else
                InsertObjectAtBookmark(dt, Document, bookmarkName, positionOption);

            // Saves once after either branch. Image inserts also save inside InsertPictureAtRange,
            // so such inserts can save twice.
            AutoSaveDocument();
        }

        /// <summary>
        /// Inserts a link to an address relative to a Document
        /// </summary>
        /// <param name="position">Position.Start or Position.End</param>
        /// <param name="textToDisplay">The text that will be displayed</param>
        /// <param name="address">The address of the webpage where the link will be directed</param>
        /// <returns></returns>
        
        public bool InsertHyperlinkRelativeToDocument(Position position, string textToDisplay, string address)
        {
            // Line breaks in the display text are turned into Word breaks by the helper before any
            // link is created.
            textToDisplay = WordDocumentHelper.ReplaceAsciiNewLinesWithWordBreaks(textToDisplay);

            // Only Start and End are supported. Any other Position throws before any link is
            // added.
            switch (position)
            {
                case Position.Start:
                    using (Document.GetStartOfDocumentRange().DisposeWithReleaseComObject(out Range rangeStart))
                        using (rangeStart.Hyperlinks.DisposeWithReleaseComObject(out Hyperlinks hyperlinksStart))
                            hyperlinksStart.Add(rangeStart, address, Type.Missing, Type.Missing, textToDisplay, Type.Missing);

                    break;
                case Position.End:
                    using (Document.GetEndOfDocumentRange().DisposeWithReleaseComObject(out Range rangeEnd))
                        using (rangeEnd.Hyperlinks.DisposeWithReleaseComObject(out Hyperlinks hyperlinksEnd))
                            hyperlinksEnd.Add(rangeEnd, address, Type.Missing, Type.Missing, textToDisplay, Type.Missing);
                    break;
                default:
                    throw new WordException(UiPath_Word.WordInsertHyperlink_UnsuportedOperationExceptionMessage);
            }

            AutoSaveDocument();

            return true;
        }

        /// <summary>
        /// Inserts a link to an address relative to a position of a text inside a document
        /// </summary>
        /// <param name="position">Position.Before, Position.After or Position.Replace</param>
        /// <param name="textToDisplay">The text that will be displayed</param>
        /// <param name="address">The address of the webpage where the link will be directed</param>
        /// <param name="textToSearchFor">The text relative to which the link shall be added</param>
        /// <returns></returns>
        
        public bool InsertHyperlinkRelativeToText(Position position, string textToDisplay, string address, string textToSearchFor)
        {
            // Same search loop as PasteFromClipboardRelativeToText, but with wdFindStop, so the
            // search halts at the end of the document instead of wrapping to the start. After each
            // link the working range moves past the inserted link or past the match, so display
            // text that contains the search text is not matched again.
            textToDisplay = WordDocumentHelper.ReplaceAsciiNewLinesWithWordBreaks(textToDisplay);
            bool found = false;
            bool hasChanges = false;
            using var content = Document.Content.DisposeWithReleaseComObject(out Range range);
            do
            {
                // Remembers the range this iteration started with, so it can be released once
                // range has been reassigned.
                Range previousRange = range;
                using (var findObj = range.Find.DisposeWithReleaseComObject(out var find))
                {
                    find.ClearFormatting();
                    found = find.Execute(
                        textToSearchFor,
                        Type.Missing,
                        true,
                        Type.Missing,
                        Type.Missing,
                        Type.Missing,
                        true,
                        WdFindWrap.wdFindStop,
                        false,
                        Type.Missing,
                        Type.Missing,
                        Type.Missing,
                        Type.Missing,
                        Type.Missing,
                        WdReplace.wdReplaceNone
                    );

                    if (found)
                    {
                        switch (position)
                        {
                            case Position.Replace:
                                {
                                    // A link anchored on the matched range replaces the matched
                                    // text with the display text. The search resumes after the new
                                    // link's range.
                                    using var hyperlinkObj = range.Hyperlinks.DisposeWithReleaseComObject(out var hyperlinks);
                                    using var hyperlinkSubObj = hyperlinks.Add(range, address, Type.Missing, Type.Missing, textToDisplay, Type.Missing).DisposeWithReleaseComObject(out var hyperlink);
                                    using var rr = hyperlink.Range.DisposeWithReleaseComObject(out Range rng);
                                    range = rng.GetRangeAfter(Document);
                                }
                                break;
                            case Position.Before:
                                {
                                    // Anchors the link at the collapsed start of the match,
                                    // keeping the matched text, and then continues after the
                                    // match.
                                    using var raObj = range.GetStartOfRange(Document).DisposeWithReleaseComObject(out var ra);
                                    using var hyperlinksObj = ra.Hyperlinks.DisposeWithReleaseComObject(out Hyperlinks hyperlinks);
                                    hyperlinks.Add(ra, address, Type.Missing, Type.Missing, textToDisplay, Type.Missing);
                                    range = range.GetRangeAfter(Document);
                                }
                                break;
                            case Position.After:
                                {
                                    // Anchors the link right after the match and continues after
                                    // the link's own range.
                                    using var raObj = range.GetRangeAfter(Document).DisposeWithReleaseComObject(out var ra);
                                    using var hyperLinksObj = ra.Hyperlinks.DisposeWithReleaseComObject(out Hyperlinks hyperlinks);
                                    using var hyperlinkObj = hyperlinks.Add(ra, address, Type.Missing, Type.Missing, textToDisplay, Type.Missing).DisposeWithReleaseComObject(out var hyperlink);
                                    using var rrObj = hyperlink.Range.DisposeWithReleaseComObject(out var rr);
                                    range = rr.GetRangeAfter(Document);
                                }
                                break;
                            default:
                                throw new WordException(UiPath_Word.WordInsertHyperlink_UnsuportedOperationExceptionMessage);
                        }

                        hasChanges = true;
                    }

                    // Releases the previous range only when the iteration moved to a new object,
                    // so the range still in use is not released.
                    if (previousRange != range)
                        previousRange.ReleaseComObject();
                }
            } while (found);

            AutoSaveDocument();

            return hasChanges;
        }

        
        /// <summary>
        /// The last table is the one at index Count. With no tables, Count is 0 and GetTable
        /// returns null.
        /// </summary>
        internal DataTable GetLastTable(bool withColumnNames = true)
        {
            using var tableObj = Document.Tables.DisposeWithReleaseComObject(out Tables tables);
            return GetTable(tables.Count, withColumnNames);
        }
        
        /// <summary>
        /// Table index is 1-based, and any index outside 1..Count yields null rather than an error.
        /// Conversion uses GetTableOriginal.
        /// </summary>
        internal DataTable GetTable(int index, bool withColumnNames = true)
        {
            using var tablesObj = Document.Tables.DisposeWithReleaseComObject(out Tables tables);
            if (index < 1 || index > tables.Count)
                return null;

            using var tableObj = tables[index].DisposeWithReleaseComObject(out Table table);
            return GetTableOriginal(table, withColumnNames);
        }
        

        /// <summary>
        /// Tries to save the document with the current file name; calling this method when the document
        /// is open in read-only mode will do nothing
        /// </summary>
        internal void AutoSaveDocument()
        {
            // Document.Save writes to the document's current file. Nothing happens unless
            // auto-save is on and the document was not opened read-only.
            if (_arguments.AutoSave && !_arguments.ReadOnly)
                Document.Save();
        }

        /// <summary>
        /// Disposes the instance, releasing all unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // The finalizer is suppressed because the release already happened here.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the instance, releasing all unmanaged resources.
        /// </summary>
        /// <param name="disposing">If true then the method is called from Dispose() and all
        ///indirectly referenced objects are also disposed.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The disposing flag is not consulted, so the explicit and finalizer paths release in
            // the same way. _disposed only stops a second run.
            if (_disposed)
                return;

            ReleaseDocument();

            _disposed = true;
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        /// <remarks>
        /// Releases unmanaged resources and performs other cleanup operations before the
        /// <see cref="WordDocument"/> is reclaimed by garbage collection.
        /// </remarks>
        ~WordDocument()
        {
            // The finalizer path runs the same save-and-release as Dispose, without the caller's
            // control over timing.
            Dispose(false);
        }

        /// <summary>
        /// Brings word application window in foreground to become the active/focused window.
        /// </summary>

        /// <remarks>
        /// This operation shows the application window in its last known size and position.
        /// If the window was minimized, it will be restored.
        /// </remarks>

        public void BringToFront()
        {
            IntPtr intPtr = (IntPtr)_app.ComApp.ActiveWindow.Hwnd;
            NativeMethods.ShowWindow(intPtr, 9);
            // The window is restored and brought to the foreground through Win32, then activated
            // through COM. The handle is the application's active window handle.
            NativeMethods.SetForegroundWindow(intPtr);
            _app.ComApp.ActiveWindow.Activate();
        }

        /// <summary>
        /// Set the document as the active document.
        /// </summary>
        public void SetActiveDocument()
        {
            // Makes this document Word's active document, which changes the window that Hwnd, Pid
            // and BringToFront use.
            Document.Activate();
        }

        private void ReleaseComObjects()
        {
            // The document wrapper is disposed before the application wrapper. Both are nulled, so
            // the null-conditional calls do nothing if this runs again.
            _document?.Dispose();
            _document = null;

            _app?.Dispose();
            _app = null;
        }

        /// <summary>
        /// Returns a map of the most important properties that are required for ui-automation
        /// </summary>
        /// <returns>A map of properties</returns>
        public Dictionary<string, object> GetInfo()
        {
            // Builds three entries: the active window handle, the owning process id, and a
            // resource-formatted text containing the document's full path.
            return new Dictionary<string, object>
            {
                {"hwnd", Hwnd },
                {"pid", Pid },
                {"info", string.Format(UiPath_Word.WordApplicationScope_UiAutomationProvider_WordDocumentInfo, Document.FullName) }
            };
        }

        
        /// <summary>
        /// Types at the current selection without moving to the end of the document and without
        /// auto-saving, unlike WriteText.
        /// </summary>
        public void InsertText(string text)
        {
            using (Document.ActiveWindow.DisposeWithReleaseComObject(out Window window))
                using (window.Selection.DisposeWithReleaseComObject(out Selection selection))
                    selection.TypeText(text);
        }

        /// <summary>
        /// Returns null unless IsSelectionInsideTable accepts the selection. It converts the first
        /// table touching the selection with range bounds 0 and 0, so no row is filtered out by
        /// position.
        /// </summary>
        public DataTable GetSelectedTable(bool withColumnNames = true)
        {
            if (!IsSelectionInsideTable())
                return null;

            using (Document.ActiveWindow.DisposeWithReleaseComObject(out Window window))
                using (window.Selection.DisposeWithReleaseComObject(out Selection selection))
                    using (selection.Tables.DisposeWithReleaseComObject(out Tables tables))
                        using (tables[1].DisposeWithReleaseComObject(out Table table))
                            return GetTableFixed(table, withColumnNames, 0, 0);
        }

        /// <summary>
        /// Appends the source rows into the selected table. It checks the column counts, finds the
        /// first non-empty-free position at or after the given row, inserts every source row before
        /// it, and then deletes as many following empty rows as rows were added. For example, with
        /// a header, two data rows and three blank rows, a start of 2 and two source rows, the
        /// inserts go before row 4 and two blank rows are removed, leaving one.
        /// </summary>
        public void AppendToSelectedTable(DataTable sourceTable, int firstEmptyRowStarting)
        {
            if (!IsSelectionInsideTable())
                return;

            using (Document.ActiveWindow.DisposeWithReleaseComObject(out Window window))
                using (window.Selection.DisposeWithReleaseComObject(out Selection selection))
                    using (selection.Tables.DisposeWithReleaseComObject(out Tables tables))
                        using (tables[1].DisposeWithReleaseComObject(out Table table))
                            using (table.Rows.DisposeWithReleaseComObject(out Rows rows))
                                using (table.Columns.DisposeWithReleaseComObject(out Columns columns))
                                {
                                    // Source and table must have the same number of columns,
                                    // because each source column is written to the cell at the
                                    // same position.
                                    if (sourceTable.Columns.Count != columns.Count)
                                        throw new WordException(UiPath_Word.TableColumnsDoNotMatch);

                                    // A start row that is non-positive or past the end gives null,
                                    // which later becomes Missing, so the rows are appended at the
                                    // end of the table.
                                    object currentRow = firstEmptyRowStarting > 0 && firstEmptyRowStarting <= rows.Count ? rows[firstEmptyRowStarting] : null;

                                    // Walks forward past non-empty rows. Next returns null after
                                    // the last row, which ends the loop with null.
                                    while (currentRow is Row row && !WordDocumentHelper.IsEmptyRow(row))
                                        currentRow = row.Next;

                                    // Missing in place of a Row makes rows.Add append at the end
                                    // of the table instead of inserting before a row.
                                    currentRow ??= System.Reflection.Missing.Value;

                                    // Each source row becomes a new table row inserted before
                                    // currentRow, with cells addressed 1-based against 0-based
                                    // source columns.
                                    foreach (DataRow r in sourceTable.Select())
                                        using (rows.Add(ref currentRow).DisposeWithReleaseComObject(out Row row))
                                            for (int i = 0; i < columns.Count; ++i)
                                                using (row.Cells[i + 1].DisposeWithReleaseComObject(out Cell cell))
                                                    using (cell.Range.DisposeWithReleaseComObject(out Range cellRange))
                                                        cellRange.Text = r[i].ToString();

                                    // Caps deletions at the number of source rows, so blank rows
                                    // beyond those the new rows take up are kept.
                                    int rowCount = sourceTable.Rows.Count;
                                    while (currentRow is Row row)
                                        using (row.DisposeWithReleaseComObject())
                                            if (WordDocumentHelper.IsEmptyRow(row) && rowCount-- > 0)
                                            {
                                                currentRow = row.Next;
                                                row.Delete();
                                            }
                                            else
                                                break;
                                    // Selects the whole table when done, so the selection covers
                                    // the updated table.
                                    using (table.Range.DisposeWithReleaseComObject(out Range tableRange))
                                        table.Range.Select();
                                }
        }

        /// <summary>
        /// Adds a table with one row per DataRow and one column per DataColumn at the selection,
        /// enables its borders and fills each cell with the value's ToString(). Column names are
        /// not written, and the selection is collapsed after the table so later typing follows it.
        /// </summary>
        public void InsertTable(DataTable sourceTable)
        {
            var rows = sourceTable.Rows;
            var columns = sourceTable.Columns;
            using (Document.ActiveWindow.DisposeWithReleaseComObject(out Window window))
            {
                using (window.Selection.DisposeWithReleaseComObject(out Selection selection))
                {
                    using (selection.Tables.DisposeWithReleaseComObject(out Tables tables))
                    {
                        // When the selection touches a table, a paragraph is typed first so the
                        // new table is added from a fresh paragraph.
                        if (tables.Count > 0)
                        {
                            selection.TypeParagraph();
                        }

                        using (Document.Tables.DisposeWithReleaseComObject(out Tables docTables))
                        using (selection.Range.DisposeWithReleaseComObject(out Range selRange))
                        using (docTables.Add(selRange, rows.Count, columns.Count).DisposeWithReleaseComObject(out Table table))
                        {
                            using (table.Borders.DisposeWithReleaseComObject(out Borders borders))
                            using (table.Range.DisposeWithReleaseComObject(out Range tableRange))
                            {
                                borders.Enable = 1; // Enable border lines.

                                // Filling the table up using values from SourceData.
                                for (int r = 0; r < rows.Count; r++)
                                {
                                    for (int c = 0; c < columns.Count; c++)
                                    {
                                        // Cells are 1-based, so source row r and column c map to
                                        // Cell(r + 1, c + 1); for example r = 0, c = 0 gives
                                        // Cell(1, 1).
                                        using (table.Cell(1 + r, c + 1).DisposeWithReleaseComObject(out Cell tableCell))
                                        using (tableCell.Range.DisposeWithReleaseComObject(out Range tableCellRange))
                                            tableCellRange.Text = sourceTable.Rows[r][c].ToString();
                                    }
                                }

                                // Collapsing selection. 
                                using (table.Range.DisposeWithReleaseComObject(out Range tr))
                                    selection.SetRange(tr.End, tr.End);
                            }
                        }
                    }
                }
            }
        }

        public void DeleteSelection()
        {
            // Uses GetCurrentRange, which widens the selection to whole tables it touches. An
            // empty range (Start equal to End) deletes nothing. A range exactly covering the first
            // table deletes that table as an object, and anything else deletes the range contents.
            using (GetCurrentRange().DisposeWithReleaseComObject(out Range range))
                if (range.Start != range.End)
                    using (range.Tables.DisposeWithReleaseComObject(out Tables tables))
                        if (tables.Count == 0)
                        {
                            range.Delete(Type.Missing, Type.Missing);
                        }
                        else
                            using (tables[1].DisposeWithReleaseComObject(out Table table))
                                using (table.Range.DisposeWithReleaseComObject(out Range tableRange))
                                    if (range.Start == tableRange.Start && range.End == tableRange.End)
                                    {   
                                        table.Delete();
                                    }
                                    else
                                    {
                                        range.Delete(Type.Missing, Type.Missing);
                                    }
        }

        public void Select(int selectionStart, int selectionEnd)
        {
            // The arguments can come in either order because GetRange sorts them.
            using (GetRange(selectionStart, selectionEnd).DisposeWithReleaseComObject(out Range range))
                range.Select();

            // For a non-empty selection, the selection is re-read through GetCurrentRange, widened
            // to whole tables and selected again. For example, selecting 10..50 when a table spans
            // 40..80 ends with 10..80 selected.
            if (selectionStart != selectionEnd)
            {
                var start = GetSelectionStart();
                var end = GetSelectionEnd();
                using (GetRange(start, end).DisposeWithReleaseComObject(out Range range))
                    range.Select();
            }
        }

        /// <summary>
        /// Sorts the bounds, so GetRange(50, 10) gives Document.Range(10, 50).
        /// </summary>
        private Range GetRange(int selectionStart, int selectionEnd) => 
            Document.Range(Math.Min(selectionStart, selectionEnd), Math.Max(selectionStart, selectionEnd));

        /// <summary>
        /// ComputeStatistics with the pages statistic returns the document's page count as Word has
        /// laid it out.
        /// </summary>
        public int GetPageCount() => Document.ComputeStatistics(WdStatistic.wdStatisticPages);

        public int GetPageAt(int location)
        {
            // The range starts at the smaller of location and the last character position of the
            // document, and its active end is where the page number is read.
            using (ComUtils.ExecuteWithRetry(() => Document.Range(), out Range dRange))
            using (ComUtils.ExecuteWithRetry(() => Document.Range(Math.Min(dRange.End - 1, location), location), out Range range))
            {
                // Information returns an object, and the dynamic value is converted to int at
                // runtime on return.
                dynamic pageNumber = range.Information[WdInformation.wdActiveEndPageNumber];
                return pageNumber;
            }
        }

        /// <summary>
        /// When the selection is inside a table, scans the cells of the selection's first row and
        /// returns the row index and column index of the cell containing the selection start.
        /// Otherwise it returns WordCellInfo.None.
        /// </summary>
        public WordCellInfo GetFocusedCell()
        {
            using (ComUtils.ExecuteWithRetry(() => Document.ActiveWindow, out Window window))
            using (ComUtils.ExecuteWithRetry(() => window.Selection, out Selection selection))
            using (ComUtils.ExecuteWithRetry(() => selection.Range, out Range cRange))
            {
                dynamic inside = cRange.Information[WdInformation.wdWithInTable];
                // The Information value is an object, so it is checked to be a bool before it is
                // used as one.
                if (inside is bool && (bool)inside)
                    using (ComUtils.ExecuteWithRetry(() => cRange.Rows, out Rows rows))
                        using (ComUtils.ExecuteWithRetry(() => rows[1], out Row row))
                        using (ComUtils.ExecuteWithRetry(() => row.Cells, out Cells cells))
                            for (int i = 1; i <= cells.Count; i++)
                                using (ComUtils.ExecuteWithRetry(() => cells[i], out Cell cell))
                                    using (ComUtils.ExecuteWithRetry(() => cell.Range, out Range cellRange))
                                        if (cellRange.Start <= cRange.Start && cRange.Start < cellRange.End)
                                            return new WordCellInfo
                                            {
                                                RowNumber = row.Index,
                                                ColumnNumber = cell.ColumnIndex
                                            };
                        
            }

            return WordCellInfo.None;
        }

        /// <summary>
        /// Asks the active window for the range at screen point (0, 0) and returns the page number
        /// at that range's start. A missing window or range throws WordDocumentNotFound.
        /// </summary>
        public int GetVisiblePageNo()
        {
            using (ComUtils.ExecuteWithRetry(() => Document.ActiveWindow, out Window window))
            using (ComUtils.ExecuteWithRetry(() => (Range)window?.RangeFromPoint(0, 0), out Range range))
            {
                if (range == null)
                    throw new WordException(UiPath_Word.WordDocumentNotFound);
                // Collapsing to the start makes the page reported that of the first character at
                // the point.
                using (ComUtils.ExecuteWithRetry(() => Document.Range(range.Start, range.Start), out Range dRange))
                { 
                    dynamic sectionNumber = dRange.Information[WdInformation.wdActiveEndPageNumber];
                    return sectionNumber;
                }
            }
        }

        public int GetSelectionStartPage() => GetPageAt(GetSelectionStart());

        public int GetSelectionEndPage() => GetPageAt(GetSelectionEnd());

        /// <summary>
        /// Min and Max keep start at or below end even if the range's Start and End were reported
        /// reversed.
        /// </summary>
        public int GetSelectionStart()
        {
            using (GetCurrentRange().DisposeWithReleaseComObject(out Range range))
                return Math.Min(range.Start, range.End);
        }

        public int GetSelectionEnd()
        {
            using (GetCurrentRange().DisposeWithReleaseComObject(out Range range))
                return Math.Max(range.Start, range.End);
        }

        /// <summary>
        /// Returns the paragraphs' texts and the tables of the widened selection as a mix of
        /// strings and DataTables, in document order.
        /// </summary>
        public IReadOnlyCollection<object> GetSelectedElements()
        {
            using (GetCurrentRange().DisposeWithReleaseComObject(out Range range))
                return GetElementsFromRange(range);
        }

        public void ExportToPdf(string fileName, int startPage, int endPage)
        {
            // Non-positive bounds fall back to the first and last page, so (0, 0) exports the
            // whole document.
            if (startPage <= 0)
                startPage = 1;
            if (endPage <= 0)
                endPage = GetPageCount();

            // Exports only document content for the page range, optimized for print, without
            // bookmarks, with structure tags, with missing fonts as bitmaps, and not as PDF/A.
            Document.ExportAsFixedFormat(
                OutputFileName: fileName,
                ExportFormat: WdExportFormat.wdExportFormatPDF,
                OpenAfterExport: false,
                OptimizeFor: WdExportOptimizeFor.wdExportOptimizeForPrint,
                ExportFrom: WdExportRange.wdExportFromTo,
                From: startPage,
                To: endPage,
                Item: WdExportItem.wdExportDocumentContent,
                IncludeDocProps: false,
                KeepIRM: true,
                CreateBookmarks: WdExportCreateBookmarks.wdExportCreateNoBookmarks,
                DocStructureTags: true,
                BitmapMissingFonts: true,
                UseISO19005_1: false,
                FixedFormatExtClassPtr: Type.Missing);
        }

        /// <summary>
        /// Returns false when no table touches the selection or when any COM call throws. Otherwise
        /// it compares the selection with the outer edges of the first and last touched tables. A
        /// table spanning 100..200 with selection 120..130 gives true, selection 50..150 gives
        /// true, while selections 100..200 and 50..250 give false.
        /// </summary>
        public bool IsSelectionInsideTable()
        {
            try
            {
                using (Document.ActiveWindow.DisposeWithReleaseComObject(out Window window))
                    using (window.Selection.DisposeWithReleaseComObject(out Selection selection))
                        using (selection.Tables.DisposeWithReleaseComObject(out Tables tables))
                        {
                            if (tables.Count == 0)
                                return false;

                            using (tables[1].DisposeWithReleaseComObject(out Table table))
                                using (tables[tables.Count].DisposeWithReleaseComObject(out Table last))
                                    using (table.Range.DisposeWithReleaseComObject(out Range rangeStart))
                                        using (last.Range.DisposeWithReleaseComObject(out Range rangeEnd))
                                            return rangeStart.Start < selection.Start || selection.End < rangeEnd.End;
                        }
            }
            catch
            {
                return false;
            }
        }

        public void DeleteCurrentTable()
        {
            // Deletes the first table touching the selection, and only when IsSelectionInsideTable
            // accepts that selection.
            if (!IsSelectionInsideTable())
                return;

            using (Document.ActiveWindow.DisposeWithReleaseComObject(out Window window))
                using (window.Selection.DisposeWithReleaseComObject(out Selection selection))
                    using (selection.Tables.DisposeWithReleaseComObject(out Tables tables))
                        using (tables[1].DisposeWithReleaseComObject(out Table table))
                            table.Delete();
        }
        
        /// <summary>
        /// Runs func through WordContextHelper.Execute with the given context and parameters, hands
        /// the result back through the out parameter, and returns a disposable that releases that
        /// COM object.
        /// </summary>
        internal IDisposable WdObject<T>(Func<T> func, out T excelObject, WordContext context = WordContext.Generic, params object[] contextParameters) where T : class => WordContextHelper.Execute(func, context, contextParameters).DisposeWithReleaseComObject(out excelObject);

        /// <summary>
        /// Returns a new Range that the caller must release. With no tables in the selection it
        /// matches the selection. Otherwise it widens the selection to the outer edges of the first
        /// and last tables, so selection 150..300 with tables at 100..200 and 250..400 yields
        /// 100..400. Every COM access goes through ExecuteWithRetry.
        /// </summary>
        private Range GetCurrentRange()
        {
            using (ComUtils.ExecuteWithRetry(() => Document.ActiveWindow, out Window window))
                using (ComUtils.ExecuteWithRetry(() => window.Selection, out Selection selection))
                    using (ComUtils.ExecuteWithRetry(() => selection.Tables, out Tables tables))
                        if (tables.Count == 0)
                        {
                            ComUtils.ExecuteWithRetry(() => Document.Range(selection.Start, selection.End), out Range range);
                            return range;
                        }
                        else
                        using (ComUtils.ExecuteWithRetry(() => tables[1], out Table fTable))
                            using (ComUtils.ExecuteWithRetry(() => fTable.Range, out Range fRange))
                                using (ComUtils.ExecuteWithRetry(() => tables[tables.Count], out Table lTable))
                                    using (ComUtils.ExecuteWithRetry(() => lTable.Range, out Range lRange))
                                    {
                                        ComUtils.ExecuteWithRetry(() => Document.Range(Math.Min(selection.Start, fRange.Start), 
                                            Math.Max(selection.End, lRange.End)), out Range range);
                                        return range;
                                    }
        }

        private IReadOnlyCollection<object> GetElementsFromRange(Range range)
        {
            // Every paragraph inside a table reports that same table, so start and end pairs are
            // recorded to add each table only once.
            HashSet<(int StartIndex, int EndIndex)> processedRangeIndices = new HashSet<(int StartIndex, int EndIndex)>();
            List<object> elements = new List<object>();

            // Paragraphs of the range are walked 1-based, and each paragraph, its range and its
            // tables are released per iteration.
            using (range.Paragraphs.DisposeWithReleaseComObject(out Paragraphs p))
                for (var i = 1; i <= p.Count; i++)
                    using (p[i].DisposeWithReleaseComObject(out Paragraph paragraph))
                        using (paragraph.Range.DisposeWithReleaseComObject(out Range rangeP))
                            using (rangeP.Tables.DisposeWithReleaseComObject(out Tables tables))
                                if (tables.Count > 0)
                                {
                                    for (var countT = 1; countT <= tables.Count; ++countT)
                                        using (tables[countT].DisposeWithReleaseComObject(out Table table))
                                            using (table.Range.DisposeWithReleaseComObject(out Range rangeT))
                                                if (processedRangeIndices.Add((rangeT.Start, rangeT.End)))
                                                    elements.Add(GetTableFixed(table, false, range.Start, range.End));
                                }
                                else if (range.Start <= rangeP.Start && rangeP.End <= range.End)
                                {
                                    // A paragraph fully inside the range is added whole, and blank
                                    // text after trimming is skipped.
                                    var text = WordDocumentHelper.TrimEndOfLine(rangeP.Text);
                                    if (text.IsNullOrEmpty())
                                        continue;

                                    elements.Add(text);
                                }
                                else
                                    using (Document.Range(Math.Max(rangeP.Start, range.Start), 
                                        Math.Min(rangeP.End, range.End)).DisposeWithReleaseComObject(out Range subRange))
                                    {
                                        var text = WordDocumentHelper.TrimEndOfLine(subRange.Text);
                                        if (!text.IsNullOrEmpty())
                                            elements.Add(text);
                                    }

            return elements;
        }

        private DataTable GetTableFixed(Table table, bool withColumnNames = true, int rangeStart = 0, int rangeEnd = 0)
        {
            // Adds one object-typed column per table column, with default names such as "Column1".
            DataTable dt = new DataTable().WithDefaultName();

            for (int j = 1; j <= table.Columns.Count; j++)
                dt.Columns.Add().DataType = typeof(object);

            // Row i is read cell by cell. The first row is always kept, while later cells are kept
            // only when they lie inside [rangeStart, rangeEnd], where a rangeEnd of 0 means no
            // upper limit. A row that keeps no cell is left out.
            for (int i = 1; i <= table.Rows.Count; i++)
            {
                DataRow dataRow = dt.NewRow();
                bool hasData = false;
                for (int j = 1; j <= table.Columns.Count; j++)
                    using (table.Cell(i, j).DisposeWithReleaseComObject(out Cell cell))
                        using (cell.Range.DisposeWithReleaseComObject(out Range cellRange))
                            // Adding the condition below since some table may have a table in the cell which contains
                            // data that shouldn't exist (data present after the border of the analysed table)
                            if (i == 1 || (rangeStart <= cellRange.Start && (rangeEnd == 0 || cellRange.End <= rangeEnd)))
                            {
                                hasData = true;
                                dataRow[j - 1] = WordDocumentHelper.TrimEndOfLine(cellRange.Text);
                            }
                // Add only not empty rows
                if (hasData)
                    dt.Rows.Add(dataRow);
            }

            // Assumes at least one row was added, since row 0 supplies the header texts.
            if (withColumnNames)
            {
                // Check for title columns
                DataRow row = dt.Rows[0];
                foreach (DataColumn column in dt.Columns)
                {
                    var text = row[column].ToString();
                    // Non-blank header texts become column names. Blank texts keep the default
                    // name, and a text equal to the current name is left alone.
                    if (text != null && !String.IsNullOrWhiteSpace(text) && !column.ColumnName.Equals(text))
                    {
                        // A clashing name gets a suffix appended to the latest attempt: "Name"
                        // becomes "Name_1", and if that also exists the next attempt is
                        // "Name_1_2".
                        if (dt.Columns.Contains(text))
                        {
                            int count = 1;
                            while (dt.Columns.Contains(text = $"{text}_{count}"))
                                ++count;
                        }
                        column.ColumnName = text;
                    }
                }
                // Delete only marks the header row, and AcceptChanges then removes it from the
                // table.
                row.Delete();

                dt.AcceptChanges();
            }

            return dt;

        }

        [Obsolete("When withColumnNames is true, the column names contain \r\u0007 at the end")]
        private DataTable GetTableOriginal(Table table, bool withColumnNames = true)
        {
            // Uses the raw first-row cell text as column names when withColumnNames is true, which
            // is why those names keep the end-of-cell characters.
            DataTable dt = new DataTable().WithDefaultName();

            for(int j = 1; j <= table.Columns.Count; j++)
                if (withColumnNames)
                    dt.Columns.Add(table.GetTableCell(1, j), typeof(object));
                else
                    dt.Columns.Add().DataType = typeof(object);

            // Data starts at row 2 when row 1 served as the header.
            for (int i = withColumnNames ? 2 : 1; i <= table.Rows.Count; i++ )
            {
                DataRow dataRow = dt.NewRow();
                for (int j = 1; j <= table.Columns.Count; j++)
                {
                    var cellString = table.GetTableCell(i, j);
                    dataRow[j - 1] = cellString.Substring(0, cellString.Length - 2);
                }
                dt.Rows.Add(dataRow);
            }

            return dt;
        }

        /// <summary>
        /// Reports true when the header or footer does not exist or its IsEmpty is true. IsEmpty is
        /// read through dynamic binding and resolved at runtime, and if anything throws the result
        /// is false, so the area is still searched.
        /// </summary>
        internal static bool IsEmpty(HeaderFooter hf)
        {
            bool result;
            try
            {
                result = !hf.Exists || ((dynamic)hf).IsEmpty;
            }
            catch
            {
                return false;
            }

            return result;
        }
    }
}
