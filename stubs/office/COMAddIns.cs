// Stand-in for the Office shared library's add-in list: the members that part 016 calls on the
// list an Office program hands out. No Office program runs here, so only such a program (or a
// caller's own implementation) fills it.
using System.Collections;

namespace Microsoft.Office.Core
{
    public interface _IMsoDispObj
    {
    }

    /// <summary>
    /// One add-in of the program: its description and whether it is loaded.
    /// </summary>
    public interface COMAddIn : _IMsoDispObj
    {
        string Description { get; set; }
        bool Connect { get; set; }
        dynamic Object { get; set; }
    }

    /// <summary>
    /// The program's add-ins; Item takes a position counted from 1, or an add-in's identifier.
    /// </summary>
    public interface COMAddIns : _IMsoDispObj, IEnumerable
    {
        COMAddIn Item(object Index);
        int Count { get; }
    }
}

namespace Microsoft.Office.Core
{
    /// <summary>
    /// Office's three-state flag (true is -1, as the Office programs use it).
    /// </summary>
    public enum MsoTriState
    {
        msoTrue = -1,
        msoFalse = 0,
        msoCTrue = 1,
        msoTriStateToggle = -3,
        msoTriStateMixed = -2,
    }

    public enum MsoTextOrientation
    {
        msoTextOrientationHorizontal = 1,
        msoTextOrientationUpward = 2,
        msoTextOrientationDownward = 3,
    }

    public enum MsoZOrderCmd
    {
        msoBringToFront = 0,
        msoSendToBack = 1,
        msoBringForward = 2,
        msoSendBackward = 3,
    }

    public enum MsoShapeType
    {
        msoShapeTypeMixed = -2,
        msoAutoShape = 1,
        msoCallout = 2,
        msoChart = 3,
        msoComment = 4,
        msoFreeform = 5,
        msoGroup = 6,
        msoEmbeddedOLEObject = 7,
        msoFormControl = 8,
        msoLine = 9,
        msoLinkedOLEObject = 10,
        msoLinkedPicture = 11,
        msoOLEControlObject = 12,
        msoPicture = 13,
        msoPlaceholder = 14,
        msoTextEffect = 15,
        msoMedia = 16,
        msoTextBox = 17,
        msoScriptAnchor = 18,
        msoTable = 19,
        msoCanvas = 20,
        msoDiagram = 21,
        msoInk = 22,
        msoInkComment = 23,
        msoSmartArt = 24,
        msoSlicer = 25,
        msoWebVideo = 26,
        msoContentApp = 27,
        msoGraphic = 28,
        msoLinkedGraphic = 29,
        mso3DModel = 30,
        msoLinked3DModel = 31,
    }
}
