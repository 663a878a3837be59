// Stand-in for PowerPoint's interop assembly: the object model that part 300 calls, as interfaces that a PowerPoint
// started through COM fills. PowerPoint is not rebuilt and none runs here.
using System.Collections;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public interface _Application
    {
        Presentations Presentations { get; }
        DocumentWindows Windows { get; }
        DocumentWindow ActiveWindow { get; }
        Presentation ActivePresentation { get; }
        MsoTriState Visible { get; set; }
        int HWND { get; }
        string Version { get; }
        object Run(string MacroName, params object[] safeArrayOfParams);
        PpAlertLevel DisplayAlerts { get; set; }
        PpWindowState WindowState { get; set; }
        void Activate();
        ProtectedViewWindows ProtectedViewWindows { get; }
        void Quit();
    }

    public interface Application : _Application
    {
    }

    public interface Presentations : IEnumerable
    {
        Application Application { get; }
        int Count { get; }
        Presentation this[object Index] { get; }
        Presentation Open(string FileName, MsoTriState ReadOnly = MsoTriState.msoFalse, MsoTriState Untitled = MsoTriState.msoFalse, MsoTriState WithWindow = MsoTriState.msoTrue);
        Presentation Add(MsoTriState WithWindow = MsoTriState.msoTrue);
    }

    public interface _Presentation
    {
        Application Application { get; }
        object Parent { get; }
        string FullName { get; }
        string Name { get; }
        string Path { get; }
        Slides Slides { get; }
        DocumentWindows Windows { get; }
        Designs Designs { get; }
        Master SlideMaster { get; }
        MsoTriState Saved { get; set; }
        MsoTriState ReadOnly { get; }
        string Password { get; set; }
        string WritePassword { get; set; }
        object SensitivityLabel { get; }
        void Save();
        void SaveAs(string FileName, PpSaveAsFileType FileFormat = PpSaveAsFileType.ppSaveAsDefault, MsoTriState EmbedTrueTypeFonts = MsoTriState.msoTriStateMixed);
        void SaveCopyAs(string FileName, PpSaveAsFileType FileFormat = PpSaveAsFileType.ppSaveAsDefault, MsoTriState EmbedTrueTypeFonts = MsoTriState.msoTriStateMixed);
        void Close();
        void ApplyTemplate(string FileName);
        void ExportAsFixedFormat(string Path, PpFixedFormatType FixedFormatType, PpFixedFormatIntent Intent = PpFixedFormatIntent.ppFixedFormatIntentScreen, MsoTriState FrameSlides = MsoTriState.msoFalse, PpPrintHandoutOrder HandoutOrder = PpPrintHandoutOrder.ppPrintHandoutVerticalFirst, PpPrintOutputType OutputType = PpPrintOutputType.ppPrintOutputSlides, MsoTriState PrintHiddenSlides = MsoTriState.msoFalse, PrintRange PrintRange = null, PpPrintRangeType RangeType = PpPrintRangeType.ppPrintAll, string SlideShowName = "", bool IncludeDocProperties = false, bool KeepIRMSettings = true, bool DocStructureTags = true, bool BitmapMissingFonts = true, bool UseISO19005_1 = false, object ExternalExporter = null);
        PrintOptions PrintOptions { get; }
        PageSetup PageSetup { get; }
    }

    public interface PageSetup
    {
        float SlideWidth { get; set; }
        float SlideHeight { get; set; }
    }

    public interface ProtectedViewWindows : IEnumerable
    {
        int Count { get; }
        ProtectedViewWindow this[int Index] { get; }
        ProtectedViewWindow Open(string FileName, string ReadPassword = "", MsoTriState OpenAndRepair = MsoTriState.msoFalse);
    }

    public interface ProtectedViewWindow
    {
        Presentation Presentation { get; }
        Presentation Edit(string ModifyPassword = "");
        void Close();
    }

    public interface Presentation : _Presentation
    {
    }

    public interface PrintOptions
    {
        PpPrintRangeType RangeType { get; set; }
        PrintRanges Ranges { get; }
    }

    public interface PrintRanges
    {
        PrintRange Add(int Start, int End);
        void ClearAll();
    }

    public interface PrintRange
    {
    }

    public interface Slides : IEnumerable
    {
        int Count { get; }
        Slide this[object Index] { get; }
        Slide AddSlide(int Index, CustomLayout pCustomLayout);
        Slide Add(int Index, PpSlideLayout Layout);
        int InsertFromFile(string FileName, int Index, int SlideStart = 1, int SlideEnd = -1);
        SlideRange Range(object Index = null);
        SlideRange Paste(int Index = -1);
    }

    public interface _Slide
    {
        int SlideIndex { get; }
        int SlideNumber { get; }
        int SlideID { get; }
        string Name { get; set; }
        Shapes Shapes { get; }
        CustomLayout CustomLayout { get; set; }
        PpSlideLayout Layout { get; set; }
        Design Design { get; set; }
        object Parent { get; }
        void Delete();
        void Select();
        SlideRange Duplicate();
        void Copy();
    }

    public interface Slide : _Slide
    {
    }

    public interface SlideRange : IEnumerable, _Slide, System.IDisposable
    {
        int Count { get; }
        Slide this[object Index] { get; }
    }

    public interface Shapes : IEnumerable
    {
        int Count { get; }
        Shape this[object Index] { get; }
        object Parent { get; }
        ShapeRange Paste();
        Shape AddTextbox(MsoTextOrientation Orientation, float Left, float Top, float Width, float Height);
        Shape AddTable(int NumRows, int NumColumns, float Left = -1, float Top = -1, float Width = -1, float Height = -1);
        Shape AddPicture(string FileName, MsoTriState LinkToFile, MsoTriState SaveWithDocument, float Left, float Top, float Width = -1, float Height = -1);
        Shape AddMediaObject2(string FileName, MsoTriState LinkToFile = MsoTriState.msoFalse, MsoTriState SaveWithDocument = MsoTriState.msoTrue, float Left = 0, float Top = 0, float Width = -1, float Height = -1);
        Shape AddOLEObject(float Left = 0, float Top = 0, float Width = -1, float Height = -1, string ClassName = "", string FileName = "", MsoTriState DisplayAsIcon = MsoTriState.msoFalse, string IconFileName = "", int IconIndex = 0, string IconLabel = "", MsoTriState Link = MsoTriState.msoFalse);
        ShapeRange Range(object Index = null);
        Shapes Placeholders { get; }
    }

    public interface Shape
    {
        int Id { get; }
        string Name { get; set; }
        float Left { get; set; }
        float Top { get; set; }
        float Width { get; set; }
        float Height { get; set; }
        float Rotation { get; set; }
        MsoTriState LockAspectRatio { get; set; }
        FillFormat Fill { get; }
        int ZOrderPosition { get; }
        MsoShapeType Type { get; }
        MsoTriState HasTable { get; }
        MsoTriState HasTextFrame { get; }
        MsoTriState HasChart { get; }
        MsoTriState HasSmartArt { get; }
        Table Table { get; }
        TextFrame TextFrame { get; }
        TextFrame2 TextFrame2 { get; }
        PlaceholderFormat PlaceholderFormat { get; }
        MediaFormat MediaFormat { get; }
        PpMediaType MediaType { get; }
        OLEFormat OLEFormat { get; }
        LinkFormat LinkFormat { get; }
        object Parent { get; }
        void Delete();
        void Select(MsoTriState Replace = MsoTriState.msoTrue);
        void ZOrder(MsoZOrderCmd ZOrderCmd);
        void Copy();
        ShapeRange Duplicate();
    }

    public interface ShapeRange : Shape, IEnumerable
    {
        int Count { get; }
        Shape this[object Index] { get; }
    }

    public interface OLEFormat
    {
        string ProgID { get; }
    }

    public interface LinkFormat
    {
        string SourceFullName { get; set; }
    }

    public interface MediaFormat
    {
    }

    public interface PlaceholderFormat
    {
        PpPlaceholderType Type { get; }
        PpPlaceholderType ContainedType { get; }
    }

    public interface TextFrame
    {
        TextRange TextRange { get; }
        MsoTriState HasText { get; }
        void DeleteText();
    }

    public interface TextFrame2
    {
        MsoTriState HasText { get; }
    }

    public interface TextRange : IEnumerable
    {
        string Text { get; set; }
        int Start { get; }
        int Length { get; }
        int Count { get; }
        Font Font { get; }
        TextRange Characters(int Start = -1, int Length = -1);
        TextRange Paragraphs(int Start = -1, int Length = -1);
        TextRange Replace(string FindWhat, string ReplaceWhat, int After = 0, MsoTriState MatchCase = MsoTriState.msoFalse, MsoTriState WholeWords = MsoTriState.msoFalse);
        TextRange Find(string FindWhat, int After = 0, MsoTriState MatchCase = MsoTriState.msoFalse, MsoTriState WholeWords = MsoTriState.msoFalse);
        TextRange InsertAfter(string NewText = "");
        TextRange InsertBefore(string NewText = "");
        void Select();
        void Delete();
    }

    public interface Font
    {
        float Size { get; set; }
        string Name { get; set; }
    }

    public interface FillFormat
    {
        void UserPicture(string PictureFile);
    }

    public interface Table
    {
        bool FirstRow { get; set; }
        Rows Rows { get; }
        Columns Columns { get; }
        Cell Cell(int Row, int Column);
    }

    public interface Rows : IEnumerable
    {
        int Count { get; }
        Row this[int Index] { get; }
        Row Add(int BeforeRow = -1);
    }

    public interface Row
    {
        CellRange Cells { get; }
        void Delete();
    }

    public interface Columns : IEnumerable
    {
        int Count { get; }
        Column this[int Index] { get; }
        Column Add(int BeforeColumn = -1);
    }

    public interface Column
    {
        CellRange Cells { get; }
        float Width { get; set; }
        void Delete();
    }

    public interface CellRange : IEnumerable
    {
        int Count { get; }
        Cell this[int Index] { get; }
    }

    public interface Cell
    {
        Shape Shape { get; }
        bool Selected { get; }
    }

    public interface CustomLayout
    {
        float Width { get; }
        float Height { get; }
        string Name { get; set; }
        Shapes Shapes { get; }
        Design Design { get; }
    }

    public interface CustomLayouts : IEnumerable
    {
        int Count { get; }
        CustomLayout this[object Index] { get; }
    }

    public interface Master
    {
        string Name { get; set; }
        CustomLayouts CustomLayouts { get; }
        Shapes Shapes { get; }
        Design Design { get; }
    }

    public interface Design
    {
        string Name { get; set; }
        Master SlideMaster { get; }
        int Index { get; }
    }

    public interface Designs : IEnumerable
    {
        int Count { get; }
        Design this[object Index] { get; }
    }

    public interface DocumentWindows : IEnumerable
    {
        int Count { get; }
        DocumentWindow this[int Index] { get; }
    }

    public interface DocumentWindow
    {
        Presentation Presentation { get; }
        View View { get; }
        Selection Selection { get; }
        int HWND { get; }
        PpWindowState WindowState { get; set; }
        void Activate();
    }

    public interface View
    {
        Slide Slide { get; }
        void GotoSlide(int Index);
    }

    public interface Selection
    {
        PpSelectionType Type { get; }
        SlideRange SlideRange { get; }
        ShapeRange ShapeRange { get; }
        TextRange TextRange { get; }
        void Unselect();
    }

    public interface Media
    {
    }

    public enum PpSaveAsFileType
    {
        ppSaveAsPresentation = 1,
        ppSaveAsPDF = 32,
        ppSaveAsOpenXMLPresentation = 24,
        ppSaveAsOpenXMLPresentationMacroEnabled = 25,
        ppSaveAsDefault = 11,
    }

    public enum PpFixedFormatType
    {
        ppFixedFormatTypeXPS = 1,
        ppFixedFormatTypePDF = 2,
    }

    public enum PpFixedFormatIntent
    {
        ppFixedFormatIntentScreen = 1,
        ppFixedFormatIntentPrint = 2,
    }

    public enum PpPrintHandoutOrder
    {
        ppPrintHandoutVerticalFirst = 1,
        ppPrintHandoutHorizontalFirst = 2,
    }

    public enum PpPrintOutputType
    {
        ppPrintOutputSlides = 1,
    }

    public enum PpPrintRangeType
    {
        ppPrintAll = 1,
        ppPrintSelection = 2,
        ppPrintCurrent = 3,
        ppPrintSlideRange = 4,
        ppPrintNamedSlideShow = 5,
    }

    public enum PpSelectionType
    {
        ppSelectionNone = 0,
        ppSelectionSlides = 1,
        ppSelectionShapes = 2,
        ppSelectionText = 3,
    }

    public enum PpSlideLayout
    {
        ppLayoutText = 2,
        ppLayoutBlank = 12,
        ppLayoutCustom = 32,
    }

    public enum PpPlaceholderType
    {
        ppPlaceholderMixed = -2,
        ppPlaceholderTitle = 1,
        ppPlaceholderBody = 2,
        ppPlaceholderCenterTitle = 3,
        ppPlaceholderSubtitle = 4,
        ppPlaceholderObject = 7,
        ppPlaceholderChart = 8,
        ppPlaceholderTable = 12,
        ppPlaceholderPicture = 18,
        ppPlaceholderMediaClip = 16,
        ppPlaceholderBitmap = 9,
    }

    public enum PpMediaType
    {
        ppMediaTypeMixed = -2,
        ppMediaTypeOther = 1,
        ppMediaTypeSound = 2,
        ppMediaTypeMovie = 3,
    }

    public enum PpAlertLevel
    {
        ppAlertsNone = 1,
        ppAlertsAll = 2,
    }

    public enum PpWindowState
    {
        ppWindowNormal = 1,
        ppWindowMinimized = 2,
        ppWindowMaximized = 3,
    }
}
