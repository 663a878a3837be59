/*
 * Contract for one slide of an Open XML presentation, working on shapes and elements found by
 * name. It reads and writes shape text and font size, changes z-order and names, reports the
 * layout name, moves table data to and from DataTable objects, and can swap a shape for media.
 * System.Data supplies DataTable.
 */
using System.Data;

namespace UiPath.Presentations
{
    public interface IPptOpenXmlSlide
    {
        int SlidePosition { get; }
        void AddTextToShape(string shapeName, string text, bool clearExisting);
        string GetTextFromShape(string shapeName);
        void ChangeFontSizeOfShape(string shapeName, int fontSize);
        bool ShapeHasSameFontSize(string shapeName, int fontSize);
        void BringToFront(string shapeName);
        void SendToBack(string shapeName);
        int GetElementZIndex(string elementName);
        void ChangeElementName(string elementName, string newElementName);
        bool ElementExists(string elementName);
        string GetLayoutName();
        void ReplaceShapeWithDataTable(string shapeName, DataTable dataTable, bool excludeHeaders, TableAppendMode appendMode, int startRow, int startColumn);
        DataTable GetDataTableFromSlide(string tableName);
        /// <summary>
        /// Position and size are nullable, so a caller may pass null for any of them.
        /// </summary>
        void ReplaceShapeWithMedia(string shapeName, string mediaPath, float? left, float? top, float? width, float? height, string newShapeName);
    }
}
