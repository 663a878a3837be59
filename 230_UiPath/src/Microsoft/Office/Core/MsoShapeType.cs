/*
 * Lists the shape kinds an Office shape object can report, as integers that must match the values
 * COM passes across interop.
 */
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    /// <summary>
    /// The scope GUID and full name make this embedded enum type-equivalent to the same-named enum
    /// in the Office type library, so neither string may change.
    /// </summary>
    [TypeIdentifierAttribute("2df8d04c-5bfa-101b-bde5-00aa0044de52", "Microsoft.Office.Core.MsoShapeType")]
    public enum MsoShapeType
    {
        // https://msdn.microsoft.com/en-us/library/office/aa431217.aspx
        msoShapeTypeMixed = -2,
        /// <summary>
        /// Values run 1 to 27 with no gaps, while Mixed sits apart at -2; renumbering any member
        /// would mismatch the codes Office returns.
        /// </summary>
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
        msoContentApp = 27
    }

}
