using System.Collections.Generic;
using System.Data;
using UiPath.Presentations.Windows.Models;

namespace UiPath.Presentations
{
    /// <summary>
    /// The slide-level jobs on an open presentation (slides are counted from 1).
    /// </summary>
    public interface ISlideOperations
    {
        void InsertSlideWithLayout(string slideMasterName, string layoutName, int insertPosition);
        void CopySlides(int insertIndex, string sourcePresentationFile, int firstSlideIndexToCopy, int lastSlideIndexToCopy);
        void Paste(int slideIndex, string targetShapeName, float? left, float? top, float? width, float? height, string newShapeName = null);
        void InsertMedia(int slideIndex, string targetShapeName, string filePath, float? left, float? top, float? width, float? height, string newShapeName = null);
        void AddToDataTable(int slideIndex, string targetShapeName, DataTable dataTable, bool excludeHeaders, TableAppendMode appendMode, int rowOffset, int columnOffset);
        void InsertText(int slideIndex, string targetShapeName, string text, bool clearExistingText = false);
        int ReplaceText(string oldText, string newText, bool matchCase, bool wholeWords, bool replaceAll);
        void InsertEmptySlide(int insertPosition);
        string GetLayout(int slideIndex);
        DataTable GetTable(int slideIndex, string shapeName);
        string GetText(int slideIndex, string shapeName);
        float GetFontSize(int slideIndex, string shapeName);
        int GetZIndex(int slideIndex, string shapeName);
        int GetShapeCount(int slideIndex);
        void InsertFile(int slideIndex, string shapeName, string absoluteFilePath, string iconLabel = null, string newShapeName = null);
        void DeleteSlide(int slideIndex);
        int GetCurrentSlideNumber();
        void ExportToPdf(string fileName, int slideStartNo, int slideEndNo);
        IDictionary<int, object> GetSelectedElements();
        IPowerPointSelectionInfo GetSelectionInfo();
        void ReplaceText(string text, int shapeId);
        void CreateText(string text);
        void InsertTable(int slideNumber, int shapeId, DataTable table, int focusedRowNumber);
        void ReplaceTable(DataTable table, int shapeId);
        void CreateTable(DataTable table);
        void SelectSlide(int slideNumber);
        void InsertText(int slideNumber, int shapeId, int selectionStart, int selectionLength, string text);
    }
}
