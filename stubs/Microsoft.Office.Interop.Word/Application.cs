// Stand-in for Word's interop assembly: the object model that part 230 calls, as interfaces that a Word started
// through COM fills. Word is not rebuilt and none runs here.
using System.Collections;
using System.Runtime.InteropServices;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// Range.Information[type]: what Word reports about a range (page number, whether it is inside a table ...).
    /// </summary>
    public interface RangeInformation
    {
        object this[WdInformation Type] { get; }
    }

    [ComImport, Guid("39582e61-b498-5f12-bbd6-0091cf51f992")]
    public interface _Application
    {
        Documents Documents { get; }
        Document ActiveDocument { get; }
        Window ActiveWindow { get; }
        Selection Selection { get; }
        Windows Windows { get; }
        bool Visible { get; set; }
        WdAlertLevel DisplayAlerts { get; set; }
        WdWindowState WindowState { get; set; }
        string Version { get; }
        void Activate();
        void Quit([Optional] ref object SaveChanges, [Optional] ref object OriginalFormat, [Optional] ref object RouteDocument);
    }

    [ComImport, Guid("83a1f670-b214-5891-b077-6ea73421ec80")]
    public interface Application : _Application
    {
    }

    [ComImport, Guid("c8f75071-f6e2-5235-a640-449452282f17")]
    public interface Documents : IEnumerable
    {
        int Count { get; }
        Document this[object Index] { get; }
        Document Open([Optional] ref object FileName, [Optional] ref object ConfirmConversions, [Optional] ref object ReadOnly, [Optional] ref object AddToRecentFiles, [Optional] ref object PasswordDocument, [Optional] ref object PasswordTemplate, [Optional] ref object Revert, [Optional] ref object WritePasswordDocument, [Optional] ref object WritePasswordTemplate, [Optional] ref object Format, [Optional] ref object Encoding, [Optional] ref object Visible, [Optional] ref object OpenAndRepair, [Optional] ref object DocumentDirection, [Optional] ref object NoEncodingDialog, [Optional] ref object XMLTransform);
        Document Add([Optional] ref object Template, [Optional] ref object NewTemplate, [Optional] ref object DocumentType, [Optional] ref object Visible);
    }

    [ComImport, Guid("995c4a8c-cf97-57b3-acc6-970a958dd82d")]
    public interface _Document
    {
        Application Application { get; }
        string FullName { get; }
        string Name { get; }
        string Path { get; }
        bool Saved { get; set; }
        bool ReadOnly { get; }
        WdProtectionType ProtectionType { get; }
        Range Content { get; }
        Paragraphs Paragraphs { get; }
        Tables Tables { get; }
        Bookmarks Bookmarks { get; }
        Sections Sections { get; }
        Shapes Shapes { get; }
        InlineShapes InlineShapes { get; }
        Hyperlinks Hyperlinks { get; }
        Windows Windows { get; }
        Window ActiveWindow { get; }
        object SensitivityLabel { get; }
        Range Range([Optional] ref object Start, [Optional] ref object End);
        void SaveAs([Optional] ref object FileName, [Optional] ref object FileFormat);
        void Activate();
        void Save();
        void SaveAs2([Optional] ref object FileName, [Optional] ref object FileFormat, [Optional] ref object LockComments, [Optional] ref object Password, [Optional] ref object AddToRecentFiles, [Optional] ref object WritePassword, [Optional] ref object ReadOnlyRecommended, [Optional] ref object EmbedTrueTypeFonts, [Optional] ref object SaveNativePictureFormat, [Optional] ref object SaveFormsData, [Optional] ref object SaveAsAOCELetter, [Optional] ref object Encoding, [Optional] ref object InsertLineBreaks, [Optional] ref object AllowSubstitutions, [Optional] ref object LineEnding, [Optional] ref object AddBiDiMarks, [Optional] ref object CompatibilityMode);
        void Close([Optional] ref object SaveChanges, [Optional] ref object OriginalFormat, [Optional] ref object RouteDocument);
        void ExportAsFixedFormat(string OutputFileName, WdExportFormat ExportFormat, bool OpenAfterExport = false, WdExportOptimizeFor OptimizeFor = WdExportOptimizeFor.wdExportOptimizeForPrint, WdExportRange ExportFrom = WdExportRange.wdExportAllDocument, int From = 1, int To = 1, WdExportItem Item = WdExportItem.wdExportDocumentContent, bool IncludeDocProps = false, bool KeepIRM = true, WdExportCreateBookmarks CreateBookmarks = WdExportCreateBookmarks.wdExportCreateNoBookmarks, bool DocStructureTags = true, bool BitmapMissingFonts = true, bool UseISO19005_1 = false, object FixedFormatExtClassPtr = null);
        int ComputeStatistics(WdStatistic Statistic, [Optional] ref object IncludeFootnotesAndEndnotes);
    }

    [ComImport, Guid("0e4dbf93-3bd4-57e6-991e-7b2c47c05532")]
    public interface Document : _Document
    {
    }

    [ComImport, Guid("3a367f3f-2901-5d90-a304-47020d0c0495")]
    public interface Range
    {
        int Start { get; set; }
        int End { get; set; }
        string Text { get; set; }
        Find Find { get; }
        Tables Tables { get; }
        Cells Cells { get; }
        Paragraphs Paragraphs { get; }
        ListFormat ListFormat { get; }
        Font Font { get; }
        InlineShapes InlineShapes { get; }
        ShapeRange ShapeRange { get; }
        Rows Rows { get; }
        Hyperlinks Hyperlinks { get; }
        RangeInformation Information { get; }
        Range GoToEditableRange([Optional] ref object EditorID);
        void InsertParagraph();
        Document Document { get; }
        object get_Information(WdInformation Type);
        void Collapse([Optional] ref object Direction);
        void InsertAfter(string Text);
        void InsertBefore(string Text);
        void InsertBreak([Optional] ref object Type);
        void InsertParagraphAfter();
        void InsertFile(string FileName, [Optional] ref object Range, [Optional] ref object ConfirmConversions, [Optional] ref object Link, [Optional] ref object Attachment);
        void Paste();
        void PasteSpecial([Optional] ref object IconIndex, [Optional] ref object Link, [Optional] ref object Placement, [Optional] ref object DisplayAsIcon, [Optional] ref object DataType, [Optional] ref object IconFileName, [Optional] ref object IconLabel);
        void Select();
        void Delete([Optional] ref object Unit, [Optional] ref object Count);
        int Move([Optional] ref object Unit, [Optional] ref object Count);
        void SetRange(int Start, int End);
        Range Duplicate { get; }
    }

    [ComImport, Guid("a15d2788-3ecc-5f13-8720-1a368bfcf929")]
    public interface Selection
    {
        int Start { get; set; }
        int End { get; set; }
        string Text { get; set; }
        Range Range { get; }
        Tables Tables { get; }
        Cells Cells { get; }
        Find Find { get; }
        object get_Information(WdInformation Type);
        void TypeText(string Text);
        void TypeParagraph();
        void Delete([Optional] ref object Unit, [Optional] ref object Count);
        void SetRange(int Start, int End);
        int EndKey([Optional] ref object Unit, [Optional] ref object Extend);
        int HomeKey([Optional] ref object Unit, [Optional] ref object Extend);
        void Collapse([Optional] ref object Direction);
        void Paste();
    }

    [ComImport, Guid("9102eab3-1ab1-510b-9625-871e9bcd9b9e")]
    public interface Find
    {
        string Text { get; set; }
        bool Forward { get; set; }
        WdFindWrap Wrap { get; set; }
        bool MatchCase { get; set; }
        bool MatchWholeWord { get; set; }
        bool MatchWildcards { get; set; }
        bool Found { get; }
        bool Format { get; set; }
        Replacement Replacement { get; }
        void ClearFormatting();
        bool Execute([Optional] ref object FindText, [Optional] ref object MatchCase, [Optional] ref object MatchWholeWord, [Optional] ref object MatchWildcards, [Optional] ref object MatchSoundsLike, [Optional] ref object MatchAllWordForms, [Optional] ref object Forward, [Optional] ref object Wrap, [Optional] ref object Format, [Optional] ref object ReplaceWith, [Optional] ref object replace, [Optional] ref object MatchKashida, [Optional] ref object MatchDiacritics, [Optional] ref object MatchAlefHamza, [Optional] ref object MatchControl);
    }

    [ComImport, Guid("40afd76a-cec2-5495-88bc-1c6d97fdc41f")]
    public interface Replacement
    {
        string Text { get; set; }
        void ClearFormatting();
    }

    [ComImport, Guid("0686050c-0f54-5753-b53e-2df2d1936e1e")]
    public interface Paragraphs : IEnumerable
    {
        int Count { get; }
        Paragraph this[int Index] { get; }
        Paragraph First { get; }
        Paragraph Last { get; }
        Paragraph Add([Optional] ref object Range);
    }

    [ComImport, Guid("b486bd8f-61b7-54dd-8fd0-118cabc916a9")]
    public interface Paragraph
    {
        Range Range { get; }
    }

    [ComImport, Guid("7548590b-86ad-5dad-bc11-0f6e92765523")]
    public interface Tables : IEnumerable
    {
        int Count { get; }
        Table this[int Index] { get; }
        Table Add(Range Range, int NumRows, int NumColumns, [Optional] ref object DefaultTableBehavior, [Optional] ref object AutoFitBehavior);
    }

    [ComImport, Guid("8c53605a-a395-5df1-900e-4492e67d022a")]
    public interface Table
    {
        Range Range { get; }
        Rows Rows { get; }
        Columns Columns { get; }
        Borders Borders { get; }
        Tables Tables { get; }
        Cell Cell(int Row, int Column);
        void Delete();
        void Select();
    }

    [ComImport, Guid("13ed8411-cb53-5e6b-b110-1d42fae43d0b")]
    public interface Rows : IEnumerable
    {
        int Count { get; }
        Row this[int Index] { get; }
        Row Add([Optional] ref object BeforeRow);
        Row First { get; }
        Row Last { get; }
    }

    [ComImport, Guid("3b2d9495-acb5-5016-971e-215d7d33cbbe")]
    public interface Row
    {
        int Index { get; }
        Range Range { get; }
        Cells Cells { get; }
        Row Next { get; }
        void Delete();
    }

    [ComImport, Guid("4c2687c2-da1a-57d7-b246-703c31dabc76")]
    public interface Columns : IEnumerable
    {
        int Count { get; }
        Column this[int Index] { get; }
        Column Add([Optional] ref object BeforeColumn);
    }

    [ComImport, Guid("839b3265-2ed4-5e54-bc51-f9e04000ec89")]
    public interface Column
    {
        int Index { get; }
        Cells Cells { get; }
    }

    [ComImport, Guid("b56448af-86be-5758-ac12-71e19278ebe9")]
    public interface Cells : IEnumerable
    {
        int Count { get; }
        Cell this[int Index] { get; }
    }

    [ComImport, Guid("4b1b754e-684d-5e63-ad15-e0068a70fd74")]
    public interface Cell
    {
        Range Range { get; }
        int ColumnIndex { get; }
        int RowIndex { get; }
    }

    [ComImport, Guid("bc00d276-9b5c-55c7-b5a4-a32bedc35522")]
    public interface Borders
    {
        int Enable { get; set; }
    }

    [ComImport, Guid("4f5620df-dafc-5fc7-a6c2-8e94cc6d46f8")]
    public interface Bookmarks : IEnumerable
    {
        int Count { get; }
        Bookmark this[object Index] { get; }
        bool Exists(string Name);
        Bookmark Add(string Name, [Optional] ref object Range);
    }

    [ComImport, Guid("999fd76d-9a9e-5c18-8b68-17bc9c406a1f")]
    public interface Bookmark
    {
        string Name { get; }
        Range Range { get; }
    }

    [ComImport, Guid("ad26e5d4-7c4f-51fb-b5f7-0af44b6bffed")]
    public interface Sections : IEnumerable
    {
        int Count { get; }
        Section this[int Index] { get; }
        Section First { get; }
        Section Last { get; }
    }

    [ComImport, Guid("91cf9084-8f83-53fb-b792-4af72285a281")]
    public interface Section
    {
        Range Range { get; }
        HeadersFooters Headers { get; }
        HeadersFooters Footers { get; }
    }

    [ComImport, Guid("4645f2f8-6c05-5acd-b764-2db0bd08de23")]
    public interface HeadersFooters : IEnumerable
    {
        int Count { get; }
        HeaderFooter this[WdHeaderFooterIndex Index] { get; }
    }

    [ComImport, Guid("520dfcb3-79f4-5d16-bc46-2a502a522718")]
    public interface HeaderFooter
    {
        Range Range { get; }
        bool Exists { get; set; }
        Shapes Shapes { get; }
    }

    [ComImport, Guid("295a8a9e-1fe9-5ef9-86ea-bc367d43c1cf")]
    public interface Shapes : IEnumerable
    {
        int Count { get; }
        Shape Item([Optional] ref object Index);
    }

    [ComImport, Guid("140f39a2-4806-5852-ab50-3cd9720809e2")]
    public interface Shape
    {
        string Name { get; set; }
        string AlternativeText { get; set; }
        MsoShapeType Type { get; }
        GroupShapes GroupItems { get; }
        TextFrame TextFrame { get; }
        Range Anchor { get; }
        void Delete();
    }

    [ComImport, Guid("5fadd961-2c44-51ba-8f13-b4b9822919d2")]
    public interface GroupShapes : IEnumerable
    {
        int Count { get; }
        Shape Item([Optional] ref object Index);
    }

    [ComImport, Guid("5cb12814-1391-5b29-a49f-bf02d976a443")]
    public interface ShapeRange : IEnumerable
    {
        int Count { get; }
    }

    [ComImport, Guid("facc6774-e5d0-5300-b90e-67d2697fc8ba")]
    public interface InlineShapes : IEnumerable
    {
        int Count { get; }
        InlineShape this[int Index] { get; }
        InlineShape AddPicture(string FileName, [Optional] ref object LinkToFile, [Optional] ref object SaveWithDocument, [Optional] ref object Range);
    }

    [ComImport, Guid("78e98fa7-b9a6-580f-bc06-54b24f870d19")]
    public interface InlineShape
    {
        string AlternativeText { get; set; }
        Range Range { get; }
        float Width { get; set; }
        float Height { get; set; }
        void Delete();
    }

    [ComImport, Guid("3dc17472-f353-5c03-8772-285f78b3a5c1")]
    public interface Hyperlinks : IEnumerable
    {
        int Count { get; }
        Hyperlink Add(object Anchor, [Optional] ref object Address, [Optional] ref object SubAddress, [Optional] ref object ScreenTip, [Optional] ref object TextToDisplay, [Optional] ref object Target);
    }

    [ComImport, Guid("7d94262e-8385-5baa-9130-e58bb8d8e0da")]
    public interface TextFrame
    {
        Range TextRange { get; }
        int HasText { get; }
    }

    [ComImport, Guid("6a5e0a52-0b0e-5a4f-9d51-2b0d7c0b3c11")]
    public interface Hyperlink
    {
        Range Range { get; }
        string Address { get; set; }
        string TextToDisplay { get; set; }
    }

    [ComImport, Guid("10d546f1-daba-58c0-982e-c731ae8a502c")]
    public interface ListFormat
    {
        WdListType ListType { get; }
        string ListString { get; }
    }

    [ComImport, Guid("f213262d-b112-539d-b897-23ef62a2b962")]
    public interface Font
    {
        string Name { get; set; }
        float Size { get; set; }
    }

    [ComImport, Guid("67e06c6e-da94-5dab-8633-2d53752992d0")]
    public interface Windows : IEnumerable
    {
        int Count { get; }
        Window this[object Index] { get; }
    }

    [ComImport, Guid("c5fe4790-9940-588a-b1e7-546211972ab3")]
    public interface Window
    {
        int Hwnd { get; }
        Document Document { get; }
        Selection Selection { get; }
        Pane ActivePane { get; }
        object RangeFromPoint(int x, int y);
        WdWindowState WindowState { get; set; }
        bool Visible { get; set; }
        void Activate();
    }

    [ComImport, Guid("0520aad9-970b-51ff-8dcb-0063dc0216fc")]
    public interface Pane
    {
        Pages Pages { get; }
    }

    [ComImport, Guid("11b6a82c-2103-5155-94ae-a7716cba2165")]
    public interface Pages : IEnumerable
    {
        int Count { get; }
    }

    public enum WdSaveFormat
    {
        wdFormatDocument = 0,
        wdFormatText = 2,
        wdFormatRTF = 6,
        wdFormatHTML = 8,
        wdFormatFilteredHTML = 10,
        wdFormatXMLDocument = 12,
        wdFormatXMLDocumentMacroEnabled = 13,
        wdFormatDocumentDefault = 16,
        wdFormatPDF = 17,
    }

    public enum WdAlertLevel
    {
        wdAlertsNone = 0,
        wdAlertsMessageBox = -2,
        wdAlertsAll = -1,
    }

    public enum WdWindowState
    {
        wdWindowStateNormal = 0,
        wdWindowStateMaximize = 1,
        wdWindowStateMinimize = 2,
    }

    public enum WdAutoFitBehavior
    {
        wdAutoFitFixed = 0,
        wdAutoFitContent = 1,
        wdAutoFitWindow = 2,
    }

    public enum WdBreakType
    {
        wdColumnBreak = 8,
        wdPageBreak = 7,
    }

    public enum WdCollapseDirection
    {
        wdCollapseEnd = 0,
        wdCollapseStart = 1,
    }

    public enum WdDefaultTableBehavior
    {
        wdWord8TableBehavior = 0,
        wdWord9TableBehavior = 1,
    }

    public enum WdExportCreateBookmarks
    {
        wdExportCreateNoBookmarks = 0,
        wdExportCreateHeadingBookmarks = 1,
        wdExportCreateWordBookmarks = 2,
    }

    public enum WdExportFormat
    {
        wdExportFormatPDF = 17,
        wdExportFormatXPS = 18,
    }

    public enum WdExportItem
    {
        wdExportDocumentContent = 0,
        wdExportDocumentWithMarkup = 7,
    }

    public enum WdExportOptimizeFor
    {
        wdExportOptimizeForPrint = 0,
        wdExportOptimizeForOnScreen = 1,
    }

    public enum WdExportRange
    {
        wdExportAllDocument = 0,
        wdExportSelection = 1,
        wdExportCurrentPage = 2,
        wdExportFromTo = 3,
    }

    public enum WdFindWrap
    {
        wdFindStop = 0,
        wdFindContinue = 1,
        wdFindAsk = 2,
    }

    public enum WdHeaderFooterIndex
    {
        wdHeaderFooterPrimary = 1,
        wdHeaderFooterFirstPage = 2,
        wdHeaderFooterEvenPages = 3,
    }

    public enum WdInformation
    {
        wdActiveEndPageNumber = 3,
        wdWithInTable = 12,
    }

    public enum WdListType
    {
        wdListNoNumbering = 0,
        wdListListNumOnly = 1,
        wdListBullet = 2,
        wdListSimpleNumbering = 3,
        wdListOutlineNumbering = 4,
        wdListMixedNumbering = 5,
        wdListPictureBullet = 6,
    }

    public enum WdMovementType
    {
        wdMove = 0,
        wdExtend = 1,
    }

    public enum WdOLEPlacement
    {
        wdInLine = 0,
        wdFloatOverText = 1,
    }

    public enum WdPasteDataType
    {
        wdPasteOLEObject = 0,
        wdPasteRTF = 1,
        wdPasteText = 2,
        wdPasteBitmap = 4,
        wdPasteHTML = 10,
    }

    public enum WdProtectionType
    {
        wdNoProtection = -1,
        wdAllowOnlyRevisions = 0,
        wdAllowOnlyComments = 1,
        wdAllowOnlyFormFields = 2,
        wdAllowOnlyReading = 3,
    }

    public enum WdReplace
    {
        wdReplaceNone = 0,
        wdReplaceOne = 1,
        wdReplaceAll = 2,
    }

    public enum WdStatistic
    {
        wdStatisticWords = 0,
        wdStatisticLines = 1,
        wdStatisticPages = 2,
    }

    public enum WdUnits
    {
        wdCharacter = 1,
        wdWord = 2,
        wdParagraph = 4,
        wdStory = 6,
    }
}
