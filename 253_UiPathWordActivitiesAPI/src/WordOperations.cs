using System;
using UiPath.Word;
using System.Data;
using System.Linq;
using UiPath.Word.Activities;
using UiPath.Word.Activities.API.Models;
using UiPath.Word.Enums;

namespace UiPath.Word.Activities.API
{
    /// <summary>
    /// Extension methods over two handle kinds: IWordDocumentHandle overloads unwrap to a
    /// FileDocument, IWordDocument overloads cast to WordDocument. A handle of any other
    /// implementation makes the "as" cast yield null, so the first line dereferencing it throws a
    /// NullReferenceException.
    /// </summary>
    public static class WordOperations
    {
        #region File

        #region Append Text

        /// <summary>
        /// Appends text to a document
        /// </summary>
        /// <param name="wordDocument">The document to which append text</param>
        /// <param name="text">The text to be appended to the document</param>
        /// <param name="newLine">Specifies whether the text should be appended on a new line</param>
        public static void AppendText(this IWordDocumentHandle wordDocument, string text, bool newLine = true)
        {
            // The "as" cast yields null for any other IWordDocumentHandle implementation, and
            // reading Document on it then throws a NullReferenceException rather than an
            // InvalidCastException.
            var document = (wordDocument as WordDocumentHandle).Document;
            DocumentAppendText.AppendTextInternal(document, text, newLine);
        }

        /// <summary>
        /// Appends text to a document on a new line
        /// </summary>
        /// <param name="wordDocument">The document to which append text</param>
        /// <param name="text">The text to be appended to the document</param>
        public static void AppendText(this IWordDocumentHandle wordDocument, string text)
        {
            var document = (wordDocument as WordDocumentHandle).Document;
            // Passes true for the new-line flag, so calls without the flag behave the same as the
            // overload above with its default.
            DocumentAppendText.AppendTextInternal(document, text, true);
        }

        #endregion

        #region Read Text

        /// <summary>
        /// Reads the entire text from a document.
        /// </summary>
        /// <param name="wordDocument">The document from which to read the text</param>
        /// <returns>Document text content</returns>
        public static string ReadText(this IWordDocumentHandle wordDocument)
        {
            var document = (wordDocument as WordDocumentHandle).Document;
            // Same unwrap as AppendText; only handles created by WordService.UseDocument carry a
            // FileDocument.
            return DocumentReadText.ReadTextInternal(document);
        }

        #endregion

        #region Replace Text

        /// <summary>
        /// Replaces text specified in Find String with Replace With text, for all occurrences. If this text is not found, the default value is false.
        /// </summary>
        /// <param name="wordDocument">The document in which to replace text.</param>
        /// <param name="search">The text to be replaced.</param>
        /// <param name="replace">The new text.</param>
        /// <returns>Returns whether the text was replaced or not.</returns>
        public static bool ReplaceText(this IWordDocumentHandle wordDocument, string search, string replace)
        {
            var document = (wordDocument as WordDocumentHandle).Document;
            // The result is whatever ReplaceTextInternal reports; false means nothing was
            // replaced.
            return DocumentReplaceText.ReplaceTextInternal(document, search, replace);
        }
        #endregion

        #endregion

        #region Runtime API
        #region Add Hyperlink

        /// <summary>
        /// Adds a hyperlink specified through a URL.
        /// </summary>
        /// <param name="wordDocument">The Word document in which to add the hyperlink.</param>
        /// <param name="textToDisplay">The text to be used for creating the hyperlink.</param>
        /// <param name="address">The URL address of the hyperlink.</param>
        /// <returns>The result is true if the hyperlink was added; false if the insert operation is not possible.</returns>
        public static bool AddHyperlinkToDocument(this IWordDocument wordDocument, string textToDisplay, string address)
        {
            // Inserts at the start of the file, with no search text, so only the display text and
            // address matter here.
            return AddHyperlinkToDocument(wordDocument, textToDisplay, address, InsertHyperlinkRelativeToType.InsertHyperlinkRelativeToDocument, Position.Start, null);
        }

        /// <summary>
        /// Adds a hyperlink specified through a URL.
        /// </summary>
        /// <param name="wordDocument">The Word document in which to add the hyperlink.</param>
        /// <param name="textToDisplay">The text to be used for creating the hyperlink.</param>
        /// <param name="address">The URL address of the hyperlink.</param>
        /// <param name="positionWhereToInsert">Specifies if the hyperlink should be inserted In or After the found text.</param>
        /// <returns>The result is true if the hyperlink was added; false if the insert operation is not possible.</returns>
        public static bool AddHyperlinkToDocument(this IWordDocument wordDocument, string textToDisplay, string address, Position positionWhereToInsert)
        {
            // Still relative to the document; the caller chooses its start or its end.
            return AddHyperlinkToDocument(wordDocument, textToDisplay, address, InsertHyperlinkRelativeToType.InsertHyperlinkRelativeToDocument, positionWhereToInsert, null);
        }

        /// <summary>
        /// Adds a hyperlink specified through a URL.
        /// </summary>
        /// <param name="wordDocument">The Word document in which to add the hyperlink.</param>
        /// <param name="textToDisplay">The text to be used for creating the hyperlink.</param>
        /// <param name="address">The URL address of the hyperlink.</param>
        /// <param name="textToSearchFor">The text to be searched in document.</param>
        /// <param name="positionWhereToInsert">Specifies if the hyperlink should be inserted In or After the found text.</param>
        /// <returns>The result is true if the hyperlink was added; false if the insert operation is not possible.</returns>
        public static bool AddHyperlinkToDocument(this IWordDocument wordDocument, string textToDisplay, string address, Position positionWhereToInsert, string textToSearchFor)
        {
            // Switches the anchor to a text, so textToSearchFor must name text present in the
            // document for the insert to succeed.
            return AddHyperlinkToDocument(wordDocument, textToDisplay, address, InsertHyperlinkRelativeToType.InsertHyperlinkRelativeToText, positionWhereToInsert, textToSearchFor);
        }

        /// <summary>
        /// Adds a hyperlink specified through a URL.
        /// </summary>
        /// <param name="wordDocument">The Word document in which to add the hyperlink.</param>
        /// <param name="textToDisplay">The text to be used for creating the hyperlink.</param>
        /// <param name="address">The URL address of the hyperlink.</param>
        /// <param name="textToSearchFor">The text to be searched in document.</param>
        /// <param name="insertRelativeTo">Specifies where to add the hyperlink.</param>
        /// <param name="positionWhereToInsert">Specifies if the hyperlink should be inserted In or After the found text.</param>
        /// <returns>The result is true if the hyperlink was inserted; false if the insert operation is not possible.</returns>
        public static bool AddHyperlinkToDocument(this IWordDocument wordDocument, string textToDisplay, string address, InsertHyperlinkRelativeToType insertRelativeTo, Position positionWhereToInsert, string textToSearchFor)
        {
            // Parameters are checked before the document is cast, so invalid arguments fail even
            // when the handle is not a WordDocument.
            WordInsertHyperlink.CheckParams(textToSearchFor, textToDisplay, address, insertRelativeTo);

            // A handle that is not a WordDocument gives null here, and InsertHyperlinkInternal
            // receives that null.
            var document = wordDocument as WordDocument;
            return WordInsertHyperlink.InsertHyperlinkInternal(document, insertRelativeTo, positionWhereToInsert, textToDisplay, address, textToSearchFor);
        }
        #endregion
        #region Add Picture

        /// <summary>
        /// Adds a picture in the document.
        /// </summary>
        /// <param name="wordDocument">The Word document in which to add the picture.</param>
        /// <param name="pictureToInsert">The Picture to insert to document.</param>
        public static void AddPicture(this IWordDocument wordDocument, string pictureToInsert)
        {
            // Both search text and bookmark are null, so the picture is placed by the default
            // First occurrence and After position alone.
            PositionalWordActivity.CheckParams(null, null, Occurrence.First, Position.After, null);

            var document = wordDocument as WordDocument;
            PositionalWordActivity.InsertObjectRelativeToInternal(document, pictureToInsert, null, null, Occurrence.First, Position.After, null);
        }

        /// <summary>
        /// Adds a picture in the document.
        /// </summary>
        /// <param name="wordDocument">The Word document in which to add the picture.</param>
        /// <param name="pictureToInsert">The Picture to insert to document.</param>
        /// <param name="positionWhereToInsert">Specified where to insert the object.</param>
        public static void AddPicture(this IWordDocument wordDocument, string pictureToInsert, Position positionWhereToInsert)
        {
            // A null bookmark makes this the same path as the bookmark overload with no anchor,
            // validated through CheckParams.
            AddPicture(wordDocument, pictureToInsert, null, positionWhereToInsert);
        }

        /// <summary>
        /// Adds a picture in the document relative to a bookmark.
        /// </summary>
        /// <param name="wordDocument">The Word document in which to add the picture.</param>
        /// <param name="pictureToInsert">The Picture to insert to document.</param>
        /// <param name="bookmarkToSearchFor">The bookmark relative to which to insert the object.</param>
        /// <param name="positionWhereToInsert">Specified where to insert the object.</param>
        public static void AddPicture(this IWordDocument wordDocument, string pictureToInsert, string bookmarkToSearchFor, Position positionWhereToInsert)
        {
            // Only the bookmark is set; the occurrence is fixed at First and no index is passed,
            // since a bookmark is unique by name.
            PositionalWordActivity.CheckParams(null, bookmarkToSearchFor, Occurrence.First, positionWhereToInsert, null);

            var document = wordDocument as WordDocument;
            PositionalWordActivity.InsertObjectRelativeToInternal(document, pictureToInsert, null, bookmarkToSearchFor, Occurrence.First, positionWhereToInsert, null);
        }

        /// <summary>
        /// Adds a picture in the document relative to a text.
        /// </summary>
        /// <param name="wordDocument">The Word document in which to add the picture.</param>
        /// <param name="pictureToInsert">The Picture to insert to document.</param>
        /// <param name="textToSearchFor">The text relative to which to insert the object.</param>
        /// <param name="occurenceIndex">The index of the occurrence of the searched text.</param>
        /// <param name="textOccurrence">Specifies which occurrence of the searched text to use.</param>
        /// <param name="positionWhereToInsert">Specified where to insert the object.</param>
        public static void AddPicture(this IWordDocument wordDocument, string pictureToInsert, string textToSearchFor, Occurrence textOccurrence, int? occurenceIndex, Position positionWhereToInsert)
        {
            // Both textOccurrence and occurenceIndex are passed on; which of them takes effect is
            // decided by CheckParams and InsertObjectRelativeToInternal.
            PositionalWordActivity.CheckParams(textToSearchFor, null, textOccurrence, positionWhereToInsert, occurenceIndex);

            var document = wordDocument as WordDocument;
            PositionalWordActivity.InsertObjectRelativeToInternal(document, pictureToInsert, textToSearchFor, null, textOccurrence, positionWhereToInsert, occurenceIndex);
        }
        #endregion

        #region Append Text

        /// <summary>
        /// Appends text in a document
        /// </summary>
        /// <param name="wordDocument">The document to which append text</param>
        /// <param name="text">The text to be appended in the document</param>
        /// <param name="addNewLineBeforeText">Specifies whether the text should be appended on a new line.</param>
        public static void AppendText(this IWordDocument wordDocument, string text, bool addNewLineBeforeText = true)
        {
            // Uses WordAppendText, not the DocumentAppendText used by the IWordDocumentHandle
            // overload, so the two AppendText families go through different implementations.
            var document = wordDocument as WordDocument;
            WordAppendText.AppendTextInternal(document, text, addNewLineBeforeText);
        }
        #endregion

        #region Insert Data Table

        /// <summary>
        /// Inserts a DataTable in document
        /// </summary>
        /// <param name="wordDocument">The Word document in which to insert the table</param>
        /// <param name="tableToInsert">The DataTable to insert to document</param>
        public static void InsertDataTableInDocument(this IWordDocument wordDocument, DataTable tableToInsert)
        {
            // A null bookmark with After gives the same anchor-free insert as the picture overload
            // without a position.
            InsertDataTableInDocument(wordDocument, tableToInsert, null, Position.After);
        }

        /// <summary>
        /// Inserts a DataTable in document
        /// </summary>
        /// <param name="wordDocument">The Word document in which to insert the table</param>
        /// <param name="tableToInsert">The DataTable to insert to document</param>
        /// <param name="positionWhereToInsert">Specified where to insert the object.</param>
        public static void InsertDataTableInDocument(this IWordDocument wordDocument, DataTable tableToInsert, Position positionWhereToInsert)
        {
            InsertDataTableInDocument(wordDocument, tableToInsert, null, positionWhereToInsert);
        }

        /// <summary>
        /// Inserts a DataTable in document
        /// </summary>
        /// <param name="wordDocument">The Word document in which to insert the table</param>
        /// <param name="tableToInsert">The DataTable to insert to document</param>
        /// <param name="bookmarkToSearchFor">The bookmark relative to which to insert the object.</param>
        /// <param name="positionWhereToInsert">Specified where to insert the object.</param>
        public static void InsertDataTableInDocument(this IWordDocument wordDocument, DataTable tableToInsert, string bookmarkToSearchFor, Position positionWhereToInsert)
        {
            // Validates the same way as the picture insert, so the table and picture overloads
            // accept the same anchor combinations.
            PositionalWordActivity.CheckParams(null, bookmarkToSearchFor, Occurrence.First, positionWhereToInsert, null);

            var document = wordDocument as WordDocument;
            PositionalWordActivity.InsertObjectRelativeToInternal(document, tableToInsert, null, bookmarkToSearchFor, Occurrence.First, positionWhereToInsert, null);
        }

        /// <summary>
        /// Inserts a DataTable in document
        /// </summary>
        /// <param name="wordDocument">The Word document in which to insert the table</param>
        /// <param name="tableToInsert">The DataTable to insert to document</param>
        /// <param name="textToSearchFor">The text relative to which to insert the object.</param>
        /// <param name="occurenceIndex">The index of the occurrence of the searched text.</param>
        /// <param name="textOccurrence">Specifies which occurrence of the searched text to use.</param>
        /// <param name="positionWhereToInsert">Specified where to insert the object.</param>
        public static void InsertDataTableInDocument(this IWordDocument wordDocument, DataTable tableToInsert, string textToSearchFor, Occurrence textOccurrence, int? occurenceIndex, Position positionWhereToInsert)
        {
            PositionalWordActivity.CheckParams(textToSearchFor, null, textOccurrence, positionWhereToInsert, occurenceIndex);

            var document = wordDocument as WordDocument;
            PositionalWordActivity.InsertObjectRelativeToInternal(document, tableToInsert, textToSearchFor, null, textOccurrence, positionWhereToInsert, occurenceIndex);
        }
        #endregion

        #region Paste Chart Picture Into Document

        /// <summary>
        /// Pastes an Excel chart into a Word document, relative to the specified text or after the specified paragraph.
        /// </summary>
        /// <param name="wordDocument">The document in which to paste the picture.</param>
        /// <param name="pasteRelativeTo">Specifies if to paste the picture In or After the found text.</param>
        /// <param name="positionWhereToPaste">The position where to paste the Excel file after search.</param>
        /// <param name="textToSearchFor">The text to search in document.</param>
        /// <param name="pasteOption">How to paste the data from clipboard to document.</param>
        /// <returns>As a result the picture will be pasted or not in the document.</returns>
        public static bool PasteChartPictureIntoDocument(this IWordDocument wordDocument, PasteRelativeToType pasteRelativeTo, Position positionWhereToPaste, string textToSearchFor, PasteOptionType pasteOption)
        {
            var document = wordDocument as WordDocument;
            // No parameter check runs here, unlike the other insert methods; pasteOption is passed
            // before textToSearchFor, reversing the public parameter order.
            return WordPasteFromClipboard.PasteFromClipboardInternal(document, pasteRelativeTo, positionWhereToPaste, pasteOption, textToSearchFor);
        }
        #endregion

        #region ReadText
        /// <summary>
        /// Reads the entire text from a document.
        /// </summary>
        /// <param name="wordDocument">The document from which to read the text</param>
        /// <returns>Document text content</returns>
        public static string ReadText(this IWordDocument wordDocument)
        {
            var document = wordDocument as WordDocument;
            return WordReadText.ReadTextInternal(document);
        }
        #endregion

        #region Replace Picture

        /// <summary>
        /// Replaces all the pictures that match alternative text. If the alternative text for a picture is not found, the picture will not be replaced, And if the alternative text for several pictures found, all the pictures matched will be replaced.
        /// </summary>
        /// <param name="wordDocument">The document in which to replace the picture.</param>
        /// <param name="findPicturesWithAltText">The alternative text to be searched for.</param>
        /// <param name="replaceWithPicture">The picture to be used to replace text with.</param>
        public static void ReplacePicture(this IWordDocument wordDocument, string findPicturesWithAltText, string replaceWithPicture)
        {
            var document = wordDocument as WordDocument;
            WordReplacePicture.ReplacePictureInternal(document, findPicturesWithAltText, replaceWithPicture);
        }
        #endregion

        #region Replace Text

        /// <summary>
        /// Replaces text specified in Find String with Replace With text, for all occurrences. If this text is not found, the default value is false.
        /// </summary>
        /// <param name="wordDocument">The document in which to replace the text.</param>
        /// <param name="searchFor">The text to be replaced.</param>
        /// <param name="replaceWith">The new text.</param> 
        /// <param name="replaceAll">Specifies whether the operation will be applied to all occurrences of the specified text.</param>
        /// <returns>Returns whether the text was replaced or not.</returns>
        public static bool ReplaceTextInDocument(this IWordDocument wordDocument, string searchFor, string replaceWith, bool replaceAll = true)
        {
            // Runs before the cast, so bad search or replacement strings are rejected even for an
            // unsupported handle.
            WordReplaceText.CheckParams(searchFor, replaceWith);

            var document = wordDocument as WordDocument;
            // With replaceAll false only one occurrence is replaced; the result tells whether any
            // replacement happened.
            return WordReplaceText.ReplaceTextInternal(document, searchFor, replaceWith, replaceAll);
        }
        #endregion

        #region Save Document As

        /// <summary>
        /// Saves the document to a different format and path.
        /// </summary>
        /// <param name="wordDocument">The document that will be saved.</param>
        /// <param name="saveAsType">The format with which to save the document.</param>
        /// <param name="saveAsFile">The path where to save document.</param>
        /// <param name="replaceExisting">Specifies whether to overwrite the existing file with the same name.</param>
        public static void SaveDocumentAs(this IWordDocument wordDocument, WordSaveAsType saveAsType, string saveAsFile, bool replaceExisting = true)
        {
            // The path is resolved and the overwrite rule applied before the document is touched,
            // so a refused overwrite leaves the document unsaved.
            var newFilePath = WordSaveAs.CheckParamsAndSetFilePath(saveAsFile, saveAsType, replaceExisting);

            var document = wordDocument as WordDocument;
            WordSaveAs.SaveAsInternal(document, saveAsType, newFilePath);
        }
        #endregion

        #region Save As PDF

        /// <summary>
        /// Save document as a PDF file.
        /// </summary>
        /// <param name="wordDocument">The document to be saved.</param>
        /// <param name="filePathToSaveAs">PDF file path.</param>
        /// <param name="replaceExisting">Specifies whether to overwrite the existing file with the same name.</param>
        public static void SaveAsPDF(this IWordDocument wordDocument, string filePathToSaveAs, bool replaceExisting = true)
        {
            // Same order as SaveDocumentAs: the output path is settled first, then the export
            // runs.
            var newFilePath = WordExportToPdf.CheckParamsAndSetFilePath(filePathToSaveAs, replaceExisting);

            var document = wordDocument as WordDocument;
            WordExportToPdf.ExportPDFInternal(document, newFilePath);
        }
        #endregion

        #region Set Bookmark Content
        /// <summary>
        /// Sets text for the specified bookmark.
        /// </summary>
        /// <param name="wordDocument">The document in which to write the bookmark.</param>
        /// <param name="bookmarkName">The name of the bookmark for which to set text.</param>
        /// <param name="bookmarkText">The text to be written for the bookmark.</param>
        public static void SetBookmarkContent(this IWordDocument wordDocument, string bookmarkName, string bookmarkText)
        {
            var document = wordDocument as WordDocument;
            WordSetBookmarkContent.WriteBookmarkInternal(document, bookmarkName, bookmarkText);
        }
        #endregion

        #region Sensitivity Label

        /// <summary>
        /// Applies a sensitivity label to the Word document.
        /// </summary>
        /// <param name="handle">The document to apply the label to.</param>
        /// <param name="label">The sensitivity label to apply.</param>
        public static void AddSensitivityLabel(this IWordDocument handle, IWordLabelObject label)
        {
            // Passes the interface itself with no cast, unlike the other IWordDocument methods.
            WordAddSensitivityLabel.AddOrUpdateSensitivityLabelInternal(handle, label);
        }

        /// <summary>
        /// Retrieves the sensitivity label of the Word document.
        /// </summary>
        /// <param name="handle">The document to retrieve the label from.</param>
        /// <returns>The sensitivity label of the document, or null if none is set.</returns>
        public static IWordLabelObject GetSensitivityLabel(this IWordDocument handle)
        {
            // Returns null when the document carries no label.
            return WordGetSensitivityLabel.GetSensitivityLabelInternal(handle);
        }
        #endregion
        #endregion

    }
}
