/*
 * Lists the shape types AddIfOleObject treats as OLE objects, covering linked, embedded and
 * control objects.
 */
using System.Collections.Generic;
using Microsoft.Office.Core;

namespace UiPath.Presentations.PresentationFile.Interop
{
    internal static class InteropShapeTypes
    {
        internal static readonly List<MsoShapeType> OleShapeTypes = new List<MsoShapeType>
        {
            MsoShapeType.msoLinkedOLEObject, MsoShapeType.msoEmbeddedOLEObject, MsoShapeType.msoOLEControlObject
        };
    }
}
