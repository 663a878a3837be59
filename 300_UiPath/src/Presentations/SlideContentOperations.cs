/*
 * Changes the stacking order, font size or name of one shape on a slide, picked by slide number
 * and shape name. Each public operation passes its change as a callback to the application's
 * ApplyForShapeByName, which supplies the matching shape, and then calls AutoSavePresentation.
 * Font size changes depend on whether the shape holds a table: tables are handled cell by cell
 * through ApplyForEachTableCell, and other shapes through their own text frame. Every COM object
 * read along the way is wrapped in a using block from DisposeWithReleaseComObject, so it is
 * disposed when its block ends.
 */
using System;
using Core = Microsoft.Office.Core;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace UiPath.Presentations
{
    internal class SlideContentOperations : ISlideContentOperations
    {
        /// <summary>
        /// Shared by every operation, both to find the shape and to save afterwards.
        /// </summary>
        private readonly PresentationApplication _application;

        public SlideContentOperations(PresentationApplication presentationApplication)
        {
            _application = presentationApplication;
        }

        public void BringToFront(int slideNumber, string contentPlaceholder)
        {
            _application.ApplyForShapeByName(
                slideNumber,
                contentPlaceholder,
                actionOnMatchingShape: (shape, _) =>
                {
                    // Places the shape above all others on the slide.
                    shape.ZOrder(Core.MsoZOrderCmd.msoBringToFront);
                });

            _application.AutoSavePresentation();
        }

        public void SendToBack(int slideNumber, string contentPlaceholder)
        {
            _application.ApplyForShapeByName(
                slideNumber,
                contentPlaceholder,
                actionOnMatchingShape: (shape, _) =>
                {
                    // Mirror of BringToFront, placing the shape beneath all others.
                    shape.ZOrder(Core.MsoZOrderCmd.msoSendToBack);
                });

            _application.AutoSavePresentation();
        }

        public void ChangeFontSize(int slideNumber, string contentPlaceholder, int fontSize)
        {
            _application.ApplyForShapeByName(
                slideNumber,
                contentPlaceholder,
                actionOnMatchingShape: (shape, _) =>
                {
                    // A table keeps its text in its cells rather than in the shape's own text
                    // frame, so it needs a per-cell pass.
                    if (shape.HasTable == Core.MsoTriState.msoTrue)
                    {
                        using (shape.Table.DisposeWithReleaseComObject(out var table))
                        {
                            ApplyForEachTableCell(table, cellTextFrame =>
                            {
                                // Cells without text are skipped. The size is set on the cell's
                                // whole text range, so differing sizes inside one cell all become
                                // fontSize.
                                if (cellTextFrame.HasText == Core.MsoTriState.msoTrue)
                                {
                                    using (cellTextFrame.TextRange.DisposeWithReleaseComObject(out var cellTextRange))
                                    {
                                        using (cellTextRange.Font.DisposeWithReleaseComObject(out var cellFont))
                                            cellFont.Size = fontSize;
                                    }
                                }
                            });
                        }
                    }
                    else
                    {
                        using (shape.TextFrame.DisposeWithReleaseComObject(out var shapeTextFrame))
                        {
                            // Same rule as for table cells: a shape without text is left
                            // unchanged.
                            if (shapeTextFrame.HasText == Core.MsoTriState.msoTrue)
                            {
                                using (shapeTextFrame.TextRange.DisposeWithReleaseComObject(out var textRange))
                                {
                                    using (textRange.Font.DisposeWithReleaseComObject(out var font))
                                        font.Size = fontSize;
                                }
                            }
                        }
                    }
                });

            _application.AutoSavePresentation();
        }

        public void ChangeShapeName(int slideNumber, string contentPlaceholder, string newShapeName)
        {
            _application.ApplyForShapeByName(
                slideNumber,
                contentPlaceholder,
                actionOnMatchingShape: 
                    (shape, _) => shape.Name = newShapeName);

            _application.AutoSavePresentation();
        }

        /// <summary>
        /// Calls the action once per cell, going row by row and left to right within each row. For
        /// a 2 by 3 table that is six calls, from Cell(1,1) to Cell(2,3).
        /// </summary>
        private static void ApplyForEachTableCell(
            PowerPoint.Table table, Action<PowerPoint.TextFrame> cellTextFrameAction)
        {
            using (table.Rows.DisposeWithReleaseComObject(out var rows))
            using (table.Columns.DisposeWithReleaseComObject(out var columns))
            {
                // Office interop collections and Cell indices start at 1, so both loops run from 1
                // up to and including Count.
                for (var rowIndex = 1; rowIndex <= rows.Count; rowIndex++)
                {
                    for (var columnIndex = 1; columnIndex <= columns.Count; columnIndex++)
                    {
                        // The cell, its shape and its text frame are disposed as soon as the
                        // action returns, in reverse order of acquisition.
                        using (table.Cell(rowIndex, columnIndex).DisposeWithReleaseComObject(out var cell))
                        using (cell.Shape.DisposeWithReleaseComObject(out var cellShape))
                        using (cellShape.TextFrame.DisposeWithReleaseComObject(out var textFrame))
                            cellTextFrameAction(textFrame);
                    }
                }
            }
        }
    }
}
