/*
 * Helpers over PowerPoint interop shapes: find shapes by name without throwing, delete them, put a
 * replacement shape in an existing shape's position and name, read placeholder types, and test
 * table rows for text. A failed lookup becomes a false result, so RemoveShape and
 * ReplaceInShapeList do nothing to a missing shape. Short-lived COM objects such as placeholder
 * formats, rows, cells and cell shapes are released by using blocks once they have been read.
 */
using System;
using Pptx = Microsoft.Office.Interop.PowerPoint;
using UiPath.Presentations.Helpers;
using Core = Microsoft.Office.Core;
using IO = System.IO;

namespace UiPath.Presentations.Extensions
{
    internal static class ShapeExtensions
    {
        public static bool TryGetShape(this Pptx.Shapes shapeCollection, string shapeName, out Pptx.Shape foundShape)
        {
            foundShape = null;
            try
            {
                // The shape is not released here, so callers can use foundShape after this method
                // returns.
                foundShape = shapeCollection[shapeName];
                return true;
            }
            catch
            {
                // Any exception from the indexer, such as an unknown name, is reported as not
                // found, and foundShape stays null.
                return false;
            }
        }

        public static void RemoveShape(this Pptx.Shapes shapes, string shapeName)
        {
            if (!shapes.TryGetShape(shapeName, out var shape))
            {
                return;
            }
            shape.SetText(null);
            shape.Delete();
        }

        public static void ReplaceInShapeList(this Pptx.Shapes shapeCollection, Pptx.Shape replacement, string originalName, bool setRotation = true, ShapeModification modification = null)
        {
            if (shapeCollection.TryGetShape(originalName, out var originalShape))
            {
                // Tables keep their own geometry. For other shapes the aspect-ratio lock is turned
                // off first so height and width can be set separately, and it is restored from the
                // original afterwards.
                if (replacement.HasTable != Core.MsoTriState.msoTrue)
                {
                    replacement.LockAspectRatio = Core.MsoTriState.msoFalse;
                    // A modification value overrides the original only when it is non-null, e.g. a
                    // modification with only Top = 50 puts the replacement at 50 and takes left,
                    // height and width from the original.
                    replacement.Top = modification?.Top ?? originalShape.Top;
                    replacement.Left = modification?.Left ?? originalShape.Left;
                    replacement.Height = modification?.Height ?? originalShape.Height;
                    replacement.Width = modification?.Width ?? originalShape.Width;
                    if (setRotation)
                    {
                        replacement.Rotation = originalShape.Rotation;
                    }
                    replacement.LockAspectRatio = originalShape.LockAspectRatio;
                }
                // The original is removed only after its geometry and rotation have been read
                // above.
                shapeCollection.RemoveShape(originalName);
            }
            
            // The name is set whether or not the original was found. A null or empty modification
            // name falls back to originalName, so the replacement takes over the removed shape's
            // name.
            if(!string.IsNullOrEmpty(modification?.Name))
                replacement.Name = modification?.Name;
            else
                replacement.Name = originalName;
        }

        public static Pptx.PpPlaceholderType? GetPlaceholderType(this Pptx.Shape shape)
        {
            // Shapes that are not placeholders return null without touching PlaceholderFormat.
            if (shape.Type != Core.MsoShapeType.msoPlaceholder)
            {
                return null;
            }
            using (shape.PlaceholderFormat.DisposeWithReleaseComObject(out var format))
            {
                return format.Type;
            }
        }

        public static bool IsEmptyRow(this Pptx.Rows rows, int index)
        {
            using (rows[index].DisposeWithReleaseComObject(out var row))
            using (row.Cells.DisposeWithReleaseComObject(out var cells))
            {
                // Cells are indexed from 1. The first cell with non-whitespace text ends the scan
                // with false, so a row counts as empty only when every cell's text is null or
                // whitespace.
                for (int i = 1; i <= cells.Count; i++)
                {
                    using (cells[i].DisposeWithReleaseComObject(out var cell))
                    using (cell.Shape.DisposeWithReleaseComObject(out var shape))
                    {
                        if (!shape.GetText().IsNullOrWhiteSpace())
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Optional overrides for ReplaceInShapeList. Null members keep the original shape's values,
    /// and an empty Name keeps the original name.
    /// </summary>
    internal class ShapeModification
    {
        public float? Left { get; set; }
        public float? Top { get; set; }
        public float? Width { get; set; }
        public float? Height { get; set; }
        public string Name { get; set; }
    }
}
