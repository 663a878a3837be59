/*
 * Implements slide-level operations on the presentation held by a PresentationApplication through
 * the PowerPoint interop object model: inserting, copying and deleting slides; putting text,
 * media, files and tables into shapes found by name; searching and replacing text; exporting a
 * slide range to PDF; and reading or editing what is selected in the first document window. Almost
 * every method starts from _application.CurrentPresentation and walks the COM chain (Slides,
 * Slide, Shapes, Shape, TextFrame, TextRange). Each link is wrapped by DisposeWithReleaseComObject
 * inside nested using blocks, so the wrappers are disposed innermost first. Methods that edit by
 * slide index or shape name end with AutoSavePresentation, while the methods working on the
 * current slide or a shape id do not save. All PowerPoint collections here are indexed from 1.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using UiPath.Presentations.Extensions;
using UiPath.Presentations.Helpers;
using UiPath.Presentations.Windows.Models;
using Point = System.Drawing.Point;

namespace UiPath.Presentations
{
    /// <summary>
    /// Holds no state beyond the application reference, and every call re-reads
    /// CurrentPresentation, so each operation acts on whichever presentation is current when it is
    /// called.
    /// </summary>
    internal class SlideOperations : ISlideOperations
    {
        /// <summary>
        /// Gives access to the current presentation and to the shared helpers used throughout this
        /// class: shape lookup by name, slide index validation, slide selection and autosave.
        /// </summary>
        private readonly PresentationApplication _application;

        public SlideOperations(PresentationApplication presentationApplication)
        {
            _application = presentationApplication;
        }

        /// <summary>
        /// Looks up the custom layout named layoutName under the slide master named
        /// slideMasterName, or under the first master when the name denotes the default one, and
        /// adds a slide using it at insertPosition. ExecuteForLayout throws when no such layout
        /// exists, so in that case no slide is added and nothing is saved.
        /// </summary>
        public void InsertSlideWithLayout(string slideMasterName, string layoutName, int insertPosition)
        {
            ExecuteForLayout(slideMasterName, layoutName,
                layout => {
                    // The slide is added inside the callback because the layout object is only
                    // held open while ExecuteForLayout runs the callback.
                    using (_application.CurrentPresentation.Slides.DisposeWithReleaseComObject(out var slides))
                        using (slides.AddSlide(insertPosition, layout).DisposeWithReleaseComObject()) { _application.AutoSavePresentation(); }
                });
            _application.AutoSavePresentation();
        }

        public void CopySlides(int insertIndex, string sourcePresentationFile, int firstSlideIndexToCopy, int lastSlideIndexToCopy)
        {
            // insertIndex is 1-based, so 1 means the copied slides become the first slides of the
            // presentation.
            if (insertIndex <= 0)
            {
                throw new PowerPointException(Properties.UiPath_Presentations.InsertIndexTooSmall);
            }
            if (firstSlideIndexToCopy < 1)
            {
                throw new PowerPointException(Properties.UiPath_Presentations.FirstSlideToCopyIndexTooSmall);
            }
            // A range whose first and last indexes are equal copies a single slide. Only
            // PowerPoint checks the range against the source's real slide count, and any error it
            // raises lands in the catch below.
            if (lastSlideIndexToCopy < firstSlideIndexToCopy)
            {
                throw new PowerPointException(Properties.UiPath_Presentations.LastSlideToCopyIndexTooSmall);
            }
            using (_application.CurrentPresentation.Slides.DisposeWithReleaseComObject(out var target))
            {
                // InsertFromFile takes the index of the slide after which to insert, so the
                // 1-based target is shifted down by one. insertIndex 3 becomes 2, which puts the
                // first copied slide at position 3. insertIndex 1 becomes 0, which inserts before
                // all existing slides.
                insertIndex--;
                try
                {
                    target.InsertFromFile(sourcePresentationFile, insertIndex, firstSlideIndexToCopy, lastSlideIndexToCopy);
                }
                catch (Exception e)
                {
                    // Any interop failure is logged with its full details and rethrown as a
                    // PowerPointException that names the range and the source file, with the
                    // original as inner exception. The presentation is not autosaved on this path.
                    Trace.TraceError($"CopySlides - Operation failed: {e}");
                    throw new PowerPointException(string.Format(Properties.UiPath_Presentations.FailedCopyingSlides, firstSlideIndexToCopy, lastSlideIndexToCopy, sourcePresentationFile), e);
                }
            }
            
            _application.AutoSavePresentation();
        }

        /// <summary>
        /// Pastes the clipboard contents onto the slide and puts the first pasted shape, range[1],
        /// in place of the shape named targetShapeName. The ShapeModification applies only those of
        /// position, size and new name that are supplied.
        /// </summary>
        public void Paste(int slideIndex, string targetShapeName, float? left, float? top, float? width, float? height, string newShapeName = null)
        {
            _application.ApplyForShapeByName(slideIndex, targetShapeName,
                (shape, shapes) => { using (shapes.Paste().DisposeWithReleaseComObject(out var range)) { shapes.ReplaceInShapeList(range[1], targetShapeName, modification: new ShapeModification { Left = left, Top = top, Width = width, Height = height, Name = newShapeName }); } });
            _application.AutoSavePresentation();
        }

        public void InsertMedia(int slideIndex, string targetShapeName, string filePath, float? left, float? top, float? width, float? height, string newShapeName = null)
        {
            // FileInfo.Extension includes the leading dot, so "photo.PNG" gives ".PNG", which
            // matches the dotted entries of the supported-type arrays because the lookups below
            // ignore case.
            var fileInfo = new FileInfo(filePath);
            var fileExtension = fileInfo.Extension;

            if (!SupportedImageTypes.Contains(fileExtension, StringComparer.OrdinalIgnoreCase)
                && !SupportedVideoTypes.Contains(fileExtension, StringComparer.OrdinalIgnoreCase)
                && !SupportedAudioTypes.Contains(fileExtension, StringComparer.OrdinalIgnoreCase))
            {
                throw new ArgumentException(string.Format(Properties.UiPath_Presentations.MediaNotSupported, fileInfo.FullName));
            }
            // The extension is checked before existence, so an unsupported path fails with
            // MediaNotSupported even when the file is also missing.
            if (!fileInfo.Exists)
            {
                throw new ArgumentException(string.Format(Properties.UiPath_Presentations.MediaNotFound, fileInfo.FullName));
            }
            
            // Callback for ApplyForShapeByName. It creates the new picture or media shape at zero
            // position and size, and ReplaceInShapeList then puts it in place of the target shape,
            // with the modification overriding only the bounds that were given. The new name is
            // applied afterwards.
            void Insert(Microsoft.Office.Interop.PowerPoint.Shape shape, Microsoft.Office.Interop.PowerPoint.Shapes shapes, FileInfo targetFileInfo, float? OffsetX, float? OffsetY, float? SizeX, float? SizeY)
            {
                using (shape.Fill.DisposeWithReleaseComObject(out var fillFormat))
                {
                    var modification = new ShapeModification { Left = OffsetX, Top = OffsetY, Width = SizeX, Height = SizeY };
                    // Images go through AddPicture and video or audio through AddMediaObject2.
                    // Both pass msoFalse for LinkToFile and msoTrue for SaveWithDocument, so the
                    // file content is embedded in the presentation rather than linked.
                    if (SupportedImageTypes.Contains(targetFileInfo.Extension, StringComparer.OrdinalIgnoreCase))
                    {
                        Microsoft.Office.Interop.PowerPoint.Shape newShape;
                        using (shapes.AddPicture(targetFileInfo.FullName, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoTrue, 0, 0, 0, 0).DisposeWithReleaseComObject(out newShape))
                        {
                            shapes.ReplaceInShapeList(newShape, targetShapeName, true, modification);
                            ChangeShapeName(newShape, newShapeName);
                        }
                    }
                    else if (SupportedVideoTypes.Contains(targetFileInfo.Extension, StringComparer.OrdinalIgnoreCase)
                        || SupportedAudioTypes.Contains(targetFileInfo.Extension, StringComparer.OrdinalIgnoreCase))
                    {
                        Microsoft.Office.Interop.PowerPoint.Shape newShape;
                        using (shapes.AddMediaObject2(targetFileInfo.FullName, Microsoft.Office.Core.MsoTriState.msoFalse, Microsoft.Office.Core.MsoTriState.msoTrue, 0, 0, 0, 0).DisposeWithReleaseComObject(out newShape))
                        {
                            shapes.ReplaceInShapeList(newShape, targetShapeName, true, modification);
                            ChangeShapeName(newShape, newShapeName);
                        }
                    }
                    else throw new ArgumentException(string.Format(Properties.UiPath_Presentations.MediaNotSupported, targetFileInfo.FullName));
                }
            }

            using (_application.CurrentPresentation.Slides.DisposeWithReleaseComObject(out var slides))
            {
                _application.ValidateSlideIndex(slideIndex);
                // The null last argument fills the predicate slot of ApplyForShapeByName, the slot
                // GetTable uses to pass its table check.
                _application.ApplyForShapeByName(slideIndex, targetShapeName, (s, ss) => Insert(s, ss, fileInfo, left, top, width, height), null);
            }

            _application.AutoSavePresentation();
        }

        /// <summary>
        /// Writes dataTable into the shape named targetShapeName. When that shape holds no table,
        /// it is replaced by a new table built from the data, whatever appendMode says. Otherwise
        /// appendMode picks one of three actions: replace the shape with a new table, append the
        /// rows after the existing ones, or overwrite cells starting at rowOffset and columnOffset.
        /// excludeHeaders is used only by the append and overwrite paths.
        /// </summary>
        public void AddToDataTable(int slideIndex, string targetShapeName, DataTable dataTable, bool excludeHeaders, TableAppendMode appendMode, int rowOffset, int columnOffset)
        {
            // Selects the target slide in the window before the shape lookup and edit.
            _application.SelectSlide(slideIndex);
            _application.ApplyForShapeByName(slideIndex, targetShapeName, (shape, shapes) =>
            {
                if (!shape.HasTable.ToBool())
                {
                    ReplaceShapeWithNewTable(targetShapeName, dataTable, shapes, shape);
                    return;
                }

                // The three mode checks are separate ifs rather than else-ifs. Each mode value
                // matches only one of them, and a value matching none leaves the table unchanged
                // but still autosaves.
                if (appendMode == TableAppendMode.CreateNewTable)
                {
                    ReplaceShapeWithNewTable(targetShapeName, dataTable, shapes, shape);
                }

                if (appendMode == TableAppendMode.AppendToTable)
                {
                    shape.AppendToExistingTable(dataTable, excludeHeaders);
                }

                if (appendMode == TableAppendMode.OverwriteExistingData)
                {
                    shape.OverwriteTableRange(dataTable, rowOffset, columnOffset, excludeHeaders);
                }
            });
            _application.AutoSavePresentation();
        }

        /// <summary>
        /// Builds a table shape from dataTable through CreateShapeFromDataTable, which also
        /// receives the old shape, and puts it in place of the shape named targetShapeName. It is
        /// internal and static, so it needs no instance of this class.
        /// </summary>
        internal static void ReplaceShapeWithNewTable(string targetShapeName, DataTable dataTable, Microsoft.Office.Interop.PowerPoint.Shapes shapes, Microsoft.Office.Interop.PowerPoint.Shape shape)
        {
            using (shapes.CreateShapeFromDataTable(dataTable, shape).DisposeWithReleaseComObject(out var newShape))
            {
                shapes.ReplaceInShapeList(newShape, targetShapeName, true);
            }
        }

        /// <summary>
        /// With clearExistingText set, the whole text of the shape's frame becomes text. Otherwise
        /// text is appended after the existing content: "Total" followed by ": 5" gives "Total: 5".
        /// The range returned by InsertAfter is not used and is wrapped only so that it gets
        /// disposed.
        /// </summary>
        public void InsertText(int slideIndex, string targetShapeName, string text, bool clearExistingText = false)
        {
            _application.ApplyForShapeByName(slideIndex, targetShapeName,
                (shape, shapes) =>
                {
                    using (shape.TextFrame.DisposeWithReleaseComObject(out var textFrame))
                    {
                        using (textFrame.TextRange.DisposeWithReleaseComObject(out var textRange))
                        {
                            if (clearExistingText)
                            {
                                textRange.Text = text;
                            }
                            else
                            {
                                using (textRange.InsertAfter(text).DisposeWithReleaseComObject(out _)) {}
                            }
                        }
                    }

                    // The callback returns a value because ApplyForShapeByName takes a function.
                    // The returned instance is ignored.
                    return this;
                });
            _application.AutoSavePresentation();
        }

        /// <summary>
        /// Searches each shape on each slide, slide by slide and then shape by shape, and returns
        /// the number of replacements made. With replaceAll false it stops after the first shape
        /// whose count is non-zero, so the result is 0 or 1. A null newText deletes the matches.
        /// </summary>
        public int ReplaceText(string oldText, string newText, bool matchCase, bool wholeWords, bool replaceAll)
        {
            int replacements = 0;

            // An empty or null search string is rejected before any COM object is touched.
            if (string.IsNullOrEmpty(oldText))
            {
                throw new ArgumentException("Search text cannot be null or empty");
            }

            var replacementText = newText ?? string.Empty;

            using (_application.CurrentPresentation.Slides.DisposeWithReleaseComObject(out var slides))
            {
                for (int i = 1; i <= slides.Count; i++)
                {
                    using (slides[i].DisposeWithReleaseComObject(out var slide))
                    {
                        using (slide.Shapes.DisposeWithReleaseComObject(out var shapes))
                        {
                            for (int j = 1; j <= shapes.Count; j++)
                            {
                                using (shapes[j].DisposeWithReleaseComObject(out var shape))
                                {
                                    replacements += ReplaceTextInShape(oldText, replacementText, shape, matchCase, wholeWords, replaceAll);

                                    // This break only leaves the shape loop. The same test after
                                    // that loop also leaves the slide loop.
                                    if (!replaceAll && replacements > 0)
                                    {
                                        break;
                                    }
                                }
                            }

                            if (!replaceAll && replacements > 0)
                            {
                                break;
                            }
                        }
                    }
                }
            }

            // Autosave runs even when nothing was replaced.
            _application.AutoSavePresentation();
            return replacements;
        }


        /// <summary>
        /// Adds a slide with the built-in blank layout at insertPosition, using Slides.Add rather
        /// than a custom layout. The returned slide is only wrapped so that it gets disposed.
        /// </summary>
        public void InsertEmptySlide(int insertPosition)
        {
            using (_application.CurrentPresentation.Slides.DisposeWithReleaseComObject(out var slides))
            using (slides.Add(insertPosition, Microsoft.Office.Interop.PowerPoint.PpSlideLayout.ppLayoutBlank).DisposeWithReleaseComObject(out _)) { }
            _application.AutoSavePresentation();
        }

        /// <summary>
        /// Returns the design name and the custom layout name joined by a backslash: design "A"
        /// with layout "B" gives "A\B".
        /// </summary>
        public string GetLayout(int slideIndex)
        {
            _application.ValidateSlideIndex(slideIndex);
            using (_application.CurrentPresentation.Slides.DisposeWithReleaseComObject(out var slides))
            {
                using (slides[slideIndex].DisposeWithReleaseComObject(out var slide))
                {
                    string design = slide.Design.Name;
                    string layout = slide.CustomLayout.Name;

                    return design + @"\" + layout;
                }
            }
        }

        /// <summary>
        /// Reads the table in the named shape into a DataTable. IsTableShape fills the predicate
        /// slot of ApplyForShapeByName, and GetDataTableFromShape converts the shape's table
        /// through ToDataTable.
        /// </summary>
        public DataTable GetTable(int slideIndex, string shapeName)
        {
            bool IsTableShape(Microsoft.Office.Interop.PowerPoint.Shape shape) => shape.HasTable.ToBool();

            DataTable GetDataTableFromShape(Microsoft.Office.Interop.PowerPoint.Shape shape, Microsoft.Office.Interop.PowerPoint.Shapes shapes)
            {
                using (shape.Table.DisposeWithReleaseComObject(out var table)) { return table.ToDataTable(); }
            }

            DataTable dataTable = _application.ApplyForShapeByName(slideIndex, shapeName, GetDataTableFromShape, IsTableShape);
            return dataTable;
        }

        public string GetText(int slideIndex, string shapeName)
        {
            // This local function shares its name with the enclosing method. It returns the full
            // text of the shape's text frame once ApplyForShapeByName has found the shape by
            // slideIndex and shapeName.
            string GetText(Microsoft.Office.Interop.PowerPoint.Shape shape, Microsoft.Office.Interop.PowerPoint.Shapes shapes)
            {
                using (shape.TextFrame.DisposeWithReleaseComObject(out var textFrame))
                using (textFrame.TextRange.DisposeWithReleaseComObject(out var textRange))
                {
                    return textRange.Text;
                }
            }

            return _application.ApplyForShapeByName(slideIndex, shapeName, GetText);
        }

        /// <summary>
        /// Returns the font size of cell (1, 1) for a table, the font size of the text for a text
        /// frame shape, and -1 for an empty table or for a shape with neither.
        /// </summary>
        public float GetFontSize(int slideIndex, string shapeName)
        {
            float GetFontSizeLocal(Microsoft.Office.Interop.PowerPoint.Shape shape, Microsoft.Office.Interop.PowerPoint.Shapes shapes)
            {
                //Double font size of Table is not supported. A cell is required for this
                if (shape.HasTable.ToBool())
                {
                    // The table test comes first, so a table shape never reaches the text frame
                    // branch.
                    using (shape.Table.DisposeWithReleaseComObject(out var table))
                    using (table.Rows.DisposeWithReleaseComObject(out var rows))
                    using (table.Columns.DisposeWithReleaseComObject(out var columns))
                    {
                        // A table with no rows or no columns has no cell (1, 1), so -1 is returned
                        // instead of calling Cell.
                        if (rows.Count == 0 || columns.Count == 0) return -1;
                        using (table.Cell(1, 1).DisposeWithReleaseComObject(out var cell))
                        using (cell.Shape.DisposeWithReleaseComObject(out var shp))
                        using (shp.TextFrame.DisposeWithReleaseComObject(out var textFrame))
                        using (textFrame.TextRange.DisposeWithReleaseComObject(out var textRange))
                        using (textRange.Font.DisposeWithReleaseComObject(out var font))
                        {
                            return font.Size;
                        }
                    }
                }

                // Double font size of textboxes is not supported
                if (shape.HasTextFrame.ToBool())
                {
                    using (shape.TextFrame.DisposeWithReleaseComObject(out var textFrame))
                    using (textFrame.TextRange.DisposeWithReleaseComObject(out var textRange))
                    using (textRange.Font.DisposeWithReleaseComObject(out var font))
                    {
                        return font.Size;
                    }
                }

                return -1;
            }
            return _application.ApplyForShapeByName(slideIndex, shapeName, GetFontSizeLocal);
        }

        public int GetZIndex(int slideIndex, string shapeName)
        {
            // ZOrderPosition is the shape's place in the slide's stacking order, where 1 is the
            // back-most shape.
            int GetZIndexLocal(Microsoft.Office.Interop.PowerPoint.Shape shape, Microsoft.Office.Interop.PowerPoint.Shapes shapes) => shape.ZOrderPosition;
            return _application.ApplyForShapeByName(slideIndex, shapeName, GetZIndexLocal);
        }

        public int GetShapeCount(int slideIndex)
        {
            // Counts every shape on the slide, including placeholders and table shapes.
            _application.ValidateSlideIndex(slideIndex);
            using (_application.CurrentPresentation.Slides.DisposeWithReleaseComObject(out var slides))
            using (slides[slideIndex].DisposeWithReleaseComObject(out var slide))
            using (slide.Shapes.DisposeWithReleaseComObject(out var shapes))
                return shapes.Count;
        }

        /// <summary>
        /// Embeds the file at absoluteFilePath on slide slideIndex as an icon object labelled
        /// iconLabel. It is centred on the slide when shapeName is empty; otherwise it takes the
        /// place of the shape named shapeName.
        /// </summary>
        public void InsertFile(int slideIndex, string shapeName, string absoluteFilePath, string iconLabel = null, string newShapeName = null)
        {
            Microsoft.Office.Interop.PowerPoint.Shapes shapes;

            _application.ValidateSlideIndex(slideIndex);

            // A null label defaults to the file name with its extension, so a path ending in
            // report.xlsx is labelled report.xlsx. An empty label is kept as given.
            if (iconLabel == null)
            {
                iconLabel = Path.GetFileName(absoluteFilePath);
            }

            // A presentation may not embed its own file. The comparison ignores case, so
            // "Deck.pptx" and "deck.PPTX" in the same folder both match the open presentation.
            if (string.Compare(absoluteFilePath, _application?.CurrentPresentation?.FullName, true) == 0)
            {
                throw new PowerPointException(Properties.UiPath_Presentations.InsertFile_CannotInsertFileInItself);
            }

            using (_application.CurrentPresentation.Slides.DisposeWithReleaseComObject(out var slides))
            using (slides[slideIndex].DisposeWithReleaseComObject(out var slide))
            using (slide.Shapes.DisposeWithReleaseComObject(out shapes))
            {
                // The insertion runs through PowerPointContextHelper.Execute, which receives the
                // slide context, the shape name and the slide index.
                PowerPointContextHelper.Execute(() =>
                {
                    if (string.IsNullOrEmpty(shapeName))
                    {
                        InsertInMiddleOfSlide(shapes, absoluteFilePath, iconLabel, newShapeName);
                    }
                    else
                    {
                        OverWriteShape(shapes, shapeName, absoluteFilePath, iconLabel, newShapeName);
                    }
                }, PowerPointContext.Slide, shapeName, slideIndex);
            }

            _application.AutoSavePresentation();
        }

        private void InsertInMiddleOfSlide(Microsoft.Office.Interop.PowerPoint.Shapes shapes, string absoluteFilePath, string iconLabel, string newShapeName)
        {
            // Creates the embedded object at the slide-centred bounds given by ShapeCoordinate.
            // The positional AddOLEObject arguments are: empty class name, the file path,
            // DisplayAsIcon true, no icon file, icon index 0, the label, and Link false, so the
            // file content is embedded rather than linked.
            ShapeCoordinate shapeCoordinate = ShapeCoordinate.GetSlideCenteredShapeCoordinate(_application.CurrentPresentation);
            using (shapes.AddOLEObject(
                shapeCoordinate.Left,
                shapeCoordinate.Top,
                shapeCoordinate.Width,
                shapeCoordinate.Height,
                "",
                absoluteFilePath,
                Microsoft.Office.Core.MsoTriState.msoTrue,
                "",
                0,
                iconLabel,
                Microsoft.Office.Core.MsoTriState.msoFalse).DisposeWithReleaseComObject(out var olePackage))
            {
                // Without a new name, the name PowerPoint generated for the object stays in place.
                if (!string.IsNullOrEmpty(newShapeName))
                {
                    olePackage.Name = newShapeName;
                }
            }
        }

        /// <summary>
        /// Places the new object at the old shape's left, top, width and height, then removes the
        /// old shape. The new object gets newShapeName, or the old name when none is given, so
        /// later lookups by the old name find the replacement.
        /// </summary>
        private static void OverWriteShape(Microsoft.Office.Interop.PowerPoint.Shapes shapes, string shapeName, string absoluteFilePath, string iconLabel, string newShapeName)
        {
            using (shapes[shapeName].DisposeWithReleaseComObject(out var shape)) {
                // When the name lookup yields null, the method returns without inserting anything.
                if (shape == null)
                {
                    return;
                }

                // The bounds are read from the old shape while it still exists, before RemoveShape
                // runs.
                using (shapes.AddOLEObject(
                    shape.Left,
                    shape.Top,
                    shape.Width,
                    shape.Height,
                    "",
                    absoluteFilePath,
                    Microsoft.Office.Core.MsoTriState.msoTrue,
                    "",
                    0,
                    iconLabel,
                    Microsoft.Office.Core.MsoTriState.msoFalse).DisposeWithReleaseComObject(out var olePackage))
                {
                    // The old shape is removed before the rename, so the name assigned below
                    // belongs to a single shape on the slide.
                    shapes.RemoveShape(shapeName);

                    if (!string.IsNullOrEmpty(newShapeName))
                    {
                        olePackage.Name = newShapeName;
                    }
                    else
                    {
                        olePackage.Name = shapeName;
                    }
                }
            }
        }

        public void DeleteSlide(int slideIndex)
        {
            // Slides after the deleted one move up by one position, so indexes held from before
            // this call shift.
            _application.ValidateSlideIndex(slideIndex);
            using (_application.CurrentPresentation.Slides.DisposeWithReleaseComObject(out var slides))
            using (slides[slideIndex].DisposeWithReleaseComObject(out var slide))
            {
                slide.Delete();
            }

            _application.AutoSavePresentation();
        }

        public int GetCurrentSlideNumber()
        {
            // Reads the slide shown in the view of the presentation's first window. SlideIndex is
            // its 1-based position in the presentation.
            using (_application.CurrentPresentation.Windows.DisposeWithReleaseComObject(out var windows))
            using (windows[1].DisposeWithReleaseComObject(out var window))
            using (window.View.DisposeWithReleaseComObject(out var view))
            using (view.Slide.DisposeWithReleaseComObject(out var currentSlide))
            {
                return currentSlide.SlideIndex;
            }
        }

        /// <summary>
        /// Exports slides slideStartNo through slideEndNo to a PDF at fileName. A start below 1 is
        /// raised to 1, and an end below 1 means the last slide: (0, 0) on a 12-slide deck exports
        /// slides 1 to 12, and (3, 0) exports 3 to 12.
        /// </summary>
        public void ExportToPdf(string fileName, int slideStartNo, int slideEndNo)
        {
            if (slideStartNo < 1)
            {
                slideStartNo = 1;
            }

            // Slides is needed only for its count and is released right afterwards. The
            // try/finally does the work of a using block here.
            IDisposable slidesDisposable = _application.CurrentPresentation.Slides.DisposeWithReleaseComObject(out var slides);
            try
            {
                if (slideEndNo < 1)
                {
                    slideEndNo = slides.Count;
                }
            }
            finally
            {
                slidesDisposable?.Dispose();
            }

            IDisposable printOptionsDisposable = _application.CurrentPresentation.PrintOptions.DisposeWithReleaseComObject(out var printOptions);
            try
            {
                using (printOptions.Ranges.DisposeWithReleaseComObject(out var ranges))
                {
                    // Clearing first leaves the range added below as the only one in the
                    // collection.
                    ranges.ClearAll();
                    printOptions.RangeType = Microsoft.Office.Interop.PowerPoint.PpPrintRangeType.ppPrintSlideRange;
                    using (ranges.Add(slideStartNo, slideEndNo).DisposeWithReleaseComObject(out var printRange))
                    {
                        // The positional arguments are: screen-quality intent, no slide frames,
                        // slides rather than handouts or notes as output, hidden slides left out,
                        // only the range added above, and no document properties. After those come
                        // true for keeping IRM settings, for document structure tags and for
                        // bitmapping missing fonts, and false for ISO 19005-1 compliance.
                        _application.CurrentPresentation.ExportAsFixedFormat(fileName,
                            Microsoft.Office.Interop.PowerPoint.PpFixedFormatType.ppFixedFormatTypePDF,
                            Microsoft.Office.Interop.PowerPoint.PpFixedFormatIntent.ppFixedFormatIntentScreen,
                            Microsoft.Office.Core.MsoTriState.msoFalse,
                            Microsoft.Office.Interop.PowerPoint.PpPrintHandoutOrder.ppPrintHandoutVerticalFirst,
                            Microsoft.Office.Interop.PowerPoint.PpPrintOutputType.ppPrintOutputSlides,
                            Microsoft.Office.Core.MsoTriState.msoFalse,
                            printRange,
                            Microsoft.Office.Interop.PowerPoint.PpPrintRangeType.ppPrintSlideRange,
                            "",
                            false,
                            true,
                            true,
                            true,
                            false,
                            Type.Missing);
                    }
                }
            }
            finally
            {
                printOptionsDisposable?.Dispose();
            }
        }

        //Gets all selected elements
        //Key = Id of the shape
        //Value = Table or Text
        public IDictionary<int, object> GetSelectedElements()
        {
            Dictionary<int, object> selection = new Dictionary<int, object>();
            using (_application.CurrentPresentation.Windows.DisposeWithReleaseComObject(out var windows))
            using (windows[1].DisposeWithReleaseComObject(out var window))
            using (window.Selection.DisposeWithReleaseComObject(out var selectedObjects))
            {
                var type = selectedObjects.Type;
                // Only text and shape selections are read, so a slide selection or an empty
                // selection gives an empty dictionary. For a text selection, ShapeRange holds the
                // shape being edited.
                if (type == Microsoft.Office.Interop.PowerPoint.PpSelectionType.ppSelectionText
                    || type == Microsoft.Office.Interop.PowerPoint.PpSelectionType.ppSelectionShapes)
                {
                    using (selectedObjects.ShapeRange.DisposeWithReleaseComObject(out var shapes))
                    {
                        for (int i = 1; i <= shapes.Count; i++)
                        {
                            using (shapes[i].DisposeWithReleaseComObject(out var sh))
                            {
                                // A table shape gives a DataTable of its cell texts through
                                // GetTable. Another shape with a text frame gives its trimmed
                                // text. Shapes whose GetText returns null, and shapes with neither
                                // a table nor a text frame, are skipped.
                                if (sh.HasTable.ToBool())
                                {
                                    selection.Add(sh.Id, GetTable(sh.Table));
                                }
                                else if (sh.HasTextFrame.ToBool())
                                {
                                    string shapeText = sh.GetText();
                                    if (shapeText != null)
                                    {
                                        selection.Add(sh.Id, shapeText.Trim());
                                    }
                                }
                            }
                        }
                    }

                }
            }

            return selection;
        }

        /// <summary>
        /// Describes the text selection in the first window. Inside a table it returns the slide,
        /// the shape id and the 1-based row and column of a selected cell. For other text it
        /// returns the slide, the shape id and the selection's start and length. It returns null
        /// for any other selection type, or for a table with no selected cell.
        /// </summary>
        public IPowerPointSelectionInfo GetSelectionInfo()
        {
            using (_application.CurrentPresentation.Windows.DisposeWithReleaseComObject(out var windows))
            using (windows[1].DisposeWithReleaseComObject(out var window))
            using (window.Selection.DisposeWithReleaseComObject(out var selectedObjects))
            {
                if (selectedObjects.Type == Microsoft.Office.Interop.PowerPoint.PpSelectionType.ppSelectionText)
                {
                    using (selectedObjects.TextRange.DisposeWithReleaseComObject(out var textRange))
                    using (selectedObjects.ShapeRange.DisposeWithReleaseComObject(out var shapeRange))
                    using (window.View.DisposeWithReleaseComObject(out var view))
                    using (view.Slide.DisposeWithReleaseComObject(out var currentSlide))
                    {
                        if (shapeRange.HasTable.ToBool())
                        {
                            using (shapeRange.Table.DisposeWithReleaseComObject(out var table))
                            using (table.Rows.DisposeWithReleaseComObject(out var rows))
                            {
                                for (int rowIndex = 1; rowIndex <= rows.Count; rowIndex++)
                                {
                                    using (rows[rowIndex].DisposeWithReleaseComObject(out var row))
                                    using (row.Cells.DisposeWithReleaseComObject(out var cells))
                                    {
                                        for (int i = 1; i <= cells.Count; i++)
                                        {
                                            using (cells[i].DisposeWithReleaseComObject(out var cell))
                                            {
                                                // Scanning stops at the first selected cell found
                                                // row by row, so with several selected cells it
                                                // reports the top-most row and, within it, the
                                                // left-most cell.
                                                if (cell.Selected)
                                                {
                                                    return new PowerPointTableSelectionInfo()
                                                    {
                                                        SlideNumber = currentSlide.SlideIndex,
                                                        ShapeId = shapeRange.Id,
                                                        FocusedRowNumber = rowIndex,
                                                        FocusedColumnNumber = i
                                                    };
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            return null;
                        }
                        else
                        {
                            return new PowerPointTextSelectionInfo()
                            {
                                SlideNumber = currentSlide.SlideIndex,
                                ShapeId = shapeRange.Id,
                                TextSelectionStart = textRange.Start,
                                TextSelectionLength = textRange.Length
                            };
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Sets the text of the shape with id shapeId on the slide shown in the first window. When
        /// that shape has no text frame, it first creates a shape that has one, and it adds the
        /// result to the selection. It throws when the id is not on that slide.
        /// </summary>
        public void ReplaceText(string text, int shapeId)
        {
            Microsoft.Office.Interop.PowerPoint.Shape availableTextShape = null;
            using (_application.CurrentPresentation.Windows.DisposeWithReleaseComObject(out var windows))
            using (windows[1].DisposeWithReleaseComObject(out var window))
            using (window.View.DisposeWithReleaseComObject(out var view))
            using (view.Slide.DisposeWithReleaseComObject(out var currentSlide))
            using (currentSlide.Shapes.DisposeWithReleaseComObject(out var shapes))
            {
                Microsoft.Office.Interop.PowerPoint.Shape shape = shapes.FindShapeById(shapeId);
                if (shape == null)
                {
                    throw new PowerPointException(string.Format(Properties.UiPath_Presentations.SlideShapeIdNotFound, currentSlide.SlideIndex, shapeId));
                }

                if (shape.HasTextFrame.ToBool())
                {
                    availableTextShape = shape;
                }
                else
                {
                    // A placeholder without a text frame is deleted. Placeholder ids are captured
                    // before the deletion and compared afterwards. If exactly one new placeholder
                    // id appears, that placeholder takes over; otherwise a horizontal text box is
                    // added at the deleted shape's bounds.
                    if (shape.Type == Microsoft.Office.Core.MsoShapeType.msoPlaceholder)
                    {
                        var (left, top, width, height) = shape.GetBounds();
                        var placeholderIds = shapes.GetPlaceholderIds().ToList();
                        shape.Delete();
                        // The deleted shape's COM reference is released at once. The variable is
                        // reassigned only when exactly one new placeholder appeared.
                        shape.DisposeWithReleaseComObject().Dispose();

                        var deletedPlaceholders = new HashSet<int>(shapes.GetPlaceholderIds());
                        deletedPlaceholders.ExceptWith(placeholderIds);
                        if (deletedPlaceholders.Count == 1)
                        {
                            shape = shapes.FindShapeById(deletedPlaceholders.First());
                        }
                        else
                        {
                            availableTextShape =
                                shapes.AddTextbox(Microsoft.Office.Core.MsoTextOrientation.msoTextOrientationHorizontal, left, top, width, height);
                        }
                    }
                }

                // Here shape is either the newly found placeholder or a non-placeholder shape
                // without a text frame. It is used directly if it has a text frame; otherwise
                // ReplaceWithTextBox swaps it for a text box, and the old reference is disposed.
                if (availableTextShape == null)
                {
                    if (shape.HasTextFrame.ToBool())
                    {
                        availableTextShape = shape;
                    }
                    else
                    {
                        using (shape.DisposeWithReleaseComObject())
                        {
                            availableTextShape = shape.ReplaceWithTextBox();
                        }
                    }
                }
                // The whole text is replaced. Select with msoFalse adds the shape to the current
                // selection instead of replacing that selection.
                using (availableTextShape.DisposeWithReleaseComObject())
                using (availableTextShape.TextFrame.DisposeWithReleaseComObject(out var textFrame))
                using (textFrame.TextRange.DisposeWithReleaseComObject(out var textRange))
                {
                    textRange.Text = text;
                    availableTextShape.Select(Microsoft.Office.Core.MsoTriState.msoFalse);
                }
            }
        }

        /// <summary>
        /// Adds a horizontal text box at the current slide's top-left corner, half the layout width
        /// wide and with zero height, fills it with text, and adds it to the selection. Nothing is
        /// saved.
        /// </summary>
        public void CreateText(string text)
        {
            using (_application.CurrentPresentation.Windows.DisposeWithReleaseComObject(out var windows))
            using (windows[1].DisposeWithReleaseComObject(out var window))
            using (window.View.DisposeWithReleaseComObject(out var view))
            using (view.Slide.DisposeWithReleaseComObject(out var currentSlide))
            using (currentSlide.Shapes.DisposeWithReleaseComObject(out var shapes))
            using (currentSlide.CustomLayout.DisposeWithReleaseComObject(out var layout))
            using (shapes.AddTextbox(Microsoft.Office.Core.MsoTextOrientation.msoTextOrientationHorizontal, 0, 0, (float)(layout.Width / 2), 0).DisposeWithReleaseComObject(out var textbox))
            using (textbox.TextFrame.DisposeWithReleaseComObject(out var textFrame))
            using (textFrame.TextRange.DisposeWithReleaseComObject(out var textRange))
            {
                textRange.Text = text;
                textbox.Select(Microsoft.Office.Core.MsoTriState.msoFalse);
            }
        }

        /// <summary>
        /// Inserts every DataTable row into the table shape with id shapeId on the slide shown in
        /// the first window. It fills empty rows from focusedRowNumber downward, then appends at
        /// the end. It throws when the id is missing or the shape holds no table.
        /// </summary>
        public void InsertTable(int slideNumber, int shapeId, DataTable table, int focusedRowNumber)
        {
            using (_application.CurrentPresentation.Windows.DisposeWithReleaseComObject(out var windows))
            using (windows[1].DisposeWithReleaseComObject(out var window))
            using (window.View.DisposeWithReleaseComObject(out var view))
            using (view.Slide.DisposeWithReleaseComObject(out var currentSlide))
            using (currentSlide.Shapes.DisposeWithReleaseComObject(out var shapes))
            using (shapes.FindShapeById(shapeId).DisposeWithReleaseComObject(out var shape))
            {
                if (shape == null)
                {
                    throw new PowerPointException(string.Format(Properties.UiPath_Presentations.SlideShapeIdNotFound, currentSlide.SlideIndex, shapeId));
                }

                if (!shape.HasTable.ToBool())
                {
                    throw new PowerPointException(string.Format(Properties.UiPath_Presentations.SlideShapeIsNotATable, currentSlide.SlideIndex, shapeId));
                }

                using (shape.Table.DisposeWithReleaseComObject(out var targetTable))
                using (targetTable.Rows.DisposeWithReleaseComObject(out var rows))
                {
                    // A focused row outside 1..rows.Count gives -1. From a valid focused row, the
                    // loop moves to the first empty row at or below it. If there is none,
                    // rowNumber ends at rows.Count + 1 and is turned into -1 below. -1, the
                    // default of Rows.Add, adds the row after the last one.
                    int rowNumber = (focusedRowNumber > 0) && (focusedRowNumber <= rows.Count) ? focusedRowNumber : -1;
                    for (; rowNumber > 0 && rowNumber <= rows.Count; rowNumber++)
                    {
                        if (rows.IsEmptyRow(rowNumber))
                        {
                            break;
                        }
                    }

                    if (rowNumber > rows.Count)
                    {
                        rowNumber = -1;
                    }

                    var rowsToInsert = table.Select();

                    foreach (var rowToInsert in rowsToInsert)
                    {
                        // Rows.Add inserts before rowNumber, so the new row takes that number, and
                        // the empty row it was aimed at moves down by one.
                        using (rows.Add(rowNumber).DisposeWithReleaseComObject(out var row))
                        using (row.Cells.DisposeWithReleaseComObject(out var cells))
                        {
                            for (int columnNumber = 1; columnNumber <= cells.Count; columnNumber++)
                            {
                                using (cells[columnNumber].DisposeWithReleaseComObject(out var cell))
                                using (cell.Shape.DisposeWithReleaseComObject(out var cellshape))
                                {
                                    // The number of cells comes from the slide table, and each
                                    // cell takes the DataTable value at the matching 0-based
                                    // column.
                                    cellshape.SetText(rowToInsert[columnNumber - 1].ToString());
                                }
                            }

                            // Example: a 5-row table where rows 3 to 5 are empty, with
                            // focusedRowNumber 2. rowNumber settles on 3. The first data row is
                            // added before row 3, so the old empty row 3 becomes row 4; it is
                            // found empty and deleted, the table keeps 5 rows, and the next insert
                            // goes before row 4.
                            if (rowNumber > 0)
                            {
                                // move to next row and if empty delete it
                                rowNumber++;
                                if (rows.IsEmptyRow(rowNumber))
                                {
                                    using (rows[rowNumber].DisposeWithReleaseComObject(out var rowToDelete))
                                    {
                                        rowToDelete.Delete();
                                        // If the deleted row was the last one, rowNumber now
                                        // points past the end, so later rows are appended.
                                        if (rowNumber > rows.Count)
                                        {
                                            rowNumber = -1;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the DataTable into the table shape with id shapeId on the current slide. A
        /// non-table shape is turned into a table first, the table is reshaped to the data's row
        /// and column counts, and the shape is added to the selection.
        /// </summary>
        public void ReplaceTable(DataTable table, int shapeId)
        {
            Microsoft.Office.Interop.PowerPoint.Shape availableTableShape = null;

            using (_application.CurrentPresentation.Windows.DisposeWithReleaseComObject(out var windows))
            using (windows[1].DisposeWithReleaseComObject(out var window))
            using (window.View.DisposeWithReleaseComObject(out var view))
            using (view.Slide.DisposeWithReleaseComObject(out var currentSlide))
            using (currentSlide.Shapes.DisposeWithReleaseComObject(out var shapes))
            {
                Microsoft.Office.Interop.PowerPoint.Shape shape = shapes.FindShapeById(shapeId);
                if (shape == null)
                {
                    throw new PowerPointException(string.Format(Properties.UiPath_Presentations.SlideShapeIdNotFound, currentSlide.SlideIndex, shapeId));
                }

                if (shape.HasTable.ToBool())
                {
                    availableTableShape = shape;
                }
                else
                {
                    // This follows the placeholder handling of the text version, except that the
                    // fallback adds a table sized to the data's row and column counts at the
                    // deleted placeholder's bounds.
                    if (shape.Type == Microsoft.Office.Core.MsoShapeType.msoPlaceholder)
                    {
                        var (left, top, width, height) = shape.GetBounds();
                        var placeholderIds = shapes.GetPlaceholderIds().ToList();
                        shape.Delete();
                        shape.DisposeWithReleaseComObject().Dispose();

                        var deletedPlaceholders = new HashSet<int>(shapes.GetPlaceholderIds());
                        deletedPlaceholders.ExceptWith(placeholderIds);
                        if (deletedPlaceholders.Count == 1)
                        {
                            shape = shapes.FindShapeById(deletedPlaceholders.First());
                        }
                        else
                        {
                            availableTableShape = shapes.AddTable(table.Rows.Count, table.Columns.Count, left, top, width, height);
                        }
                    }
                }

                // A reused placeholder that already holds a table is used as is. Any other shape
                // is swapped by ReplaceWithTable for a table of the data's size.
                if (availableTableShape == null)
                {
                    if (shape.HasTable.ToBool())
                    {
                        availableTableShape = shape;
                    }
                    else
                    {
                        using (shape.DisposeWithReleaseComObject())
                        {
                            availableTableShape = shape.ReplaceWithTable(table.Rows.Count, table.Columns.Count);
                        }
                    }
                }

                using (availableTableShape.DisposeWithReleaseComObject())
                {
                    using (availableTableShape.Table.DisposeWithReleaseComObject(out var targetTable))
                    using (targetTable.Rows.DisposeWithReleaseComObject(out var rows))
                    using (targetTable.Columns.DisposeWithReleaseComObject(out var columns))
                    {
                        // Width and height are read before rows and columns change, and
                        // needToResize is fixed before the loops, so it compares the original
                        // counts. Adding or removing rows and columns can change the shape's size,
                        // which is set back afterwards when the counts differed.
                        var (_, _, width, height) = availableTableShape.GetBounds();
                        bool needToResize = columns.Count != table.Columns.Count || rows.Count != table.Rows.Count;

                        // Columns and rows are added at the end and deleted from the end. Example:
                        // a 3-row, 2-column table given 4 rows and 3 columns gains one column and
                        // one row, then gets its original width and height back.
                        while (columns.Count < table.Columns.Count)
                        {
                            columns.Add().DisposeWithReleaseComObject().Dispose();
                        }
                        while (columns.Count > table.Columns.Count)
                        {
                            using (columns[columns.Count].DisposeWithReleaseComObject(out var column))
                            {
                                column.Delete();
                            }
                        }

                        while (rows.Count < table.Rows.Count)
                        {
                            rows.Add().DisposeWithReleaseComObject().Dispose();
                        }
                        while (rows.Count > table.Rows.Count)
                        {
                            using (rows[rows.Count].DisposeWithReleaseComObject(out var row))
                            {
                                row.Delete();
                            }
                        }

                        if (needToResize)
                        {
                            availableTableShape.Width = width;
                            availableTableShape.Height = height;
                        }

                        // Each cell gets the string form of the value at the same 0-based
                        // DataTable position, and DBNull gives an empty string.
                        for (int rowIndex = 1; rowIndex <= table.Rows.Count; rowIndex++)
                        {
                            using (rows[rowIndex].DisposeWithReleaseComObject(out var row))
                            using (row.Cells.DisposeWithReleaseComObject(out var cells))
                            {
                                for (int columnIndex = 1; columnIndex <= table.Columns.Count; columnIndex++)
                                {
                                    using (cells[columnIndex].DisposeWithReleaseComObject(out var cell))
                                    using (cell.Shape.DisposeWithReleaseComObject(out var cellshape))
                                    using (cellshape.TextFrame.DisposeWithReleaseComObject(out var textFrame))
                                    using (textFrame.TextRange.DisposeWithReleaseComObject(out var textRange))
                                    {
                                        textRange.Text = table.Rows[rowIndex - 1][columnIndex - 1].ToString();
                                    }
                                }
                            }
                        }
                    }

                    availableTableShape.Select(Microsoft.Office.Core.MsoTriState.msoFalse);
                }
            }
        }

        /// <summary>
        /// Adds a table with the data's row and column counts to the current slide, passing -1 for
        /// left, top, width and height. It fills each cell with the string form of the matching
        /// value and adds the table to the selection.
        /// </summary>
        public void CreateTable(DataTable table)
        {
            using (_application.CurrentPresentation.Windows.DisposeWithReleaseComObject(out var windows))
            using (windows[1].DisposeWithReleaseComObject(out var window))
            using (window.View.DisposeWithReleaseComObject(out var view))
            using (view.Slide.DisposeWithReleaseComObject(out var currentSlide))
            using (currentSlide.Shapes.DisposeWithReleaseComObject(out var shapes))
            using (shapes.AddTable(table.Rows.Count, table.Columns.Count, -1, -1, -1, -1).DisposeWithReleaseComObject(out var tableShape))
            using (tableShape.Table.DisposeWithReleaseComObject(out var tableToInsert))
            using (tableToInsert.Rows.DisposeWithReleaseComObject(out var rows))
            using (tableToInsert.Columns.DisposeWithReleaseComObject(out var columns))
            {
                for (int rowIndex = 1; rowIndex <= table.Rows.Count; rowIndex++)
                {
                    using (rows[rowIndex].DisposeWithReleaseComObject(out var row))
                    using (row.Cells.DisposeWithReleaseComObject(out var cells))
                    {
                        for (int columnIndex = 1; columnIndex <= table.Columns.Count; columnIndex++)
                        {
                            using (cells[columnIndex].DisposeWithReleaseComObject(out var cell))
                            using (cell.Shape.DisposeWithReleaseComObject(out var cellshape))
                            using (cellshape.TextFrame.DisposeWithReleaseComObject(out var textFrame))
                            using (textFrame.TextRange.DisposeWithReleaseComObject(out var textRange))
                            {
                                textRange.Text = table.Rows[rowIndex - 1][columnIndex - 1].ToString();
                            }
                        }
                    }
                }

                tableShape.Select(Microsoft.Office.Core.MsoTriState.msoFalse);
            }
        }

        /// <summary>
        /// Selects slide slideNumber in the first window after clearing the current selection.
        /// Nothing is saved.
        /// </summary>
        public void SelectSlide(int slideNumber)
        {
            using (_application.CurrentPresentation.Windows.DisposeWithReleaseComObject(out var windows))
            using (windows[1].DisposeWithReleaseComObject(out var window))
            using (window.Selection.DisposeWithReleaseComObject(out var selectedObjects))
            {
                // also deselect the element that is possibly selected
                selectedObjects.Unselect();

                using (_application.CurrentPresentation.Slides.DisposeWithReleaseComObject(out var slides))
                using (slides[slideNumber].DisposeWithReleaseComObject(out var slide))
                using (slide.Shapes.DisposeWithReleaseComObject(out _))
                    slide.Select();
            }
        }

        /// <summary>
        /// Writes text into the shape with id shapeId on slide slideNumber at a 1-based character
        /// position, then selects the new text. A positive selectionStart replaces selectionLength
        /// characters from that position, and a length of 0 inserts. A start of 0 or less targets
        /// the position after the last character: "Hello" with start 0 and length 0 gives
        /// Characters(6, 0), so "!" makes "Hello!".
        /// </summary>
        public void InsertText(int slideNumber, int shapeId, int selectionStart, int selectionLength, string text)
        {
            using (_application.CurrentPresentation.Windows.DisposeWithReleaseComObject(out var windows))
            using (windows[1].DisposeWithReleaseComObject(out var window))
            using (window.Selection.DisposeWithReleaseComObject(out var selectedObjects))
            using (_application.CurrentPresentation.Slides.DisposeWithReleaseComObject(out var slides))
            using (slides[slideNumber].DisposeWithReleaseComObject(out var slide))
            using (slide.Shapes.DisposeWithReleaseComObject(out var shapes))
            {
                for (int i = 1; i <= shapes.Count; i++)
                {
                    using (shapes[i].DisposeWithReleaseComObject(out var shape))
                    {
                        if (shape.Id == shapeId)
                        {
                            using (shape.TextFrame.DisposeWithReleaseComObject(out var textFrame))
                            using (textFrame.TextRange.DisposeWithReleaseComObject(out var textRange))
                            using (textRange.Characters(selectionStart > 0 ? selectionStart : textRange.Text.Length + 1, selectionLength).DisposeWithReleaseComObject(out var textRangeSelection))
                            {
                                textRangeSelection.Text = text;
                                // Selecting the slide first and then the range leaves the inserted
                                // text selected in the window.
                                slide.Select();
                                textRangeSelection.Select();
                                return;
                            }
                        }
                    }
                }
            }
            // Reached when no shape on the slide has the requested id.
            throw new PowerPointException(string.Format(Properties.UiPath_Presentations.SlideTextShapeIdNotFound, slideNumber, shapeId));
        }

        #region Internal methods

        #region Table

        /// <summary>
        /// Copies a slide table into a DataTable. It has one column per table column, named by
        /// DataTable's default naming, and one row per table row holding each cell's text from
        /// GetText. GetSelectedElements uses it for selected table shapes.
        /// </summary>
        private DataTable GetTable(Microsoft.Office.Interop.PowerPoint.Table table)
        {
            var dt = new DataTable();
            using (table.Columns.DisposeWithReleaseComObject(out var columns))
            using (table.Rows.DisposeWithReleaseComObject(out var rows))
            {
                // All columns are added before any row, so each DataRow has a slot for every cell.
                for (int columnIndexer = 0; columnIndexer < columns.Count; columnIndexer++)
                {
                    dt.Columns.Add();
                }

                for (int rowIndexer = 1; rowIndexer <= rows.Count; rowIndexer++)
                {
                    using (rows[rowIndexer].DisposeWithReleaseComObject(out var row))
                    using (row.Cells.DisposeWithReleaseComObject(out var cells))
                    {
                        var dr = dt.NewRow();
                        for (int cellIndexer = 1; cellIndexer <= columns.Count; cellIndexer++)
                        {
                            using (cells[cellIndexer].DisposeWithReleaseComObject(out var cell))
                            using (cell.Shape.DisposeWithReleaseComObject(out var shape))
                            {
                                dr[cellIndexer - 1] = shape.GetText();
                            }
                        }

                        dt.Rows.Add(dr);
                    }
                }
            }

            return dt;
        }


        #endregion

        #endregion
        #region Helper methods
        /// <param name="action">Method that takes as parameter the layout found for the given design name.</param>
        private void ExecuteForLayout(string slideMasterName, string layoutName, Action<Microsoft.Office.Interop.PowerPoint.CustomLayout> action)
        {
            // Design and layout names are matched exactly and case-sensitively. When
            // slideMasterName denotes the default master, the first design's name is used instead.
            // The callback runs while the layout is still held, and the method returns right after
            // it. If no design and layout pair matches, the method falls through to the
            // LayoutNotFound exception.
            using (_application.CurrentPresentation.Designs.DisposeWithReleaseComObject(out var designs))
            {
                if (slideMasterName.IsDefaultSlideMaster())
                {
                    using (designs[1].DisposeWithReleaseComObject(out var design))
                    {
                        slideMasterName = design.Name;
                    }
                }

                // A design whose name matches but whose master lacks the layout does not end the
                // search, so later designs with the same name are still checked.
                for (int designIndex = 1; designIndex <= designs.Count; designIndex++)
                {
                    using (designs[designIndex].DisposeWithReleaseComObject(out var design))
                    {
                        if (design.Name != slideMasterName)
                        {
                            continue;
                        }
                        using (design.SlideMaster.DisposeWithReleaseComObject(out var master))
                        using (master.CustomLayouts.DisposeWithReleaseComObject(out var layouts))
                        {
                            for (int layoutIndex = 1; layoutIndex <= layouts.Count; layoutIndex++)
                            {
                                using (layouts[layoutIndex].DisposeWithReleaseComObject(out var layout))
                                {
                                    if (layout.Name == layoutName)
                                    {
                                        action(layout);
                                        return;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            throw new PowerPointException(string.Format(Properties.UiPath_Presentations.InsertSlide_LayoutNotFound, layoutName, slideMasterName));
        }

        /// <summary>
        /// The extensions include the leading dot to match FileInfo.Extension, and the lookups
        /// ignore case, so .JPG counts as an image.
        /// </summary>
        private static readonly string[] SupportedImageTypes = { ".jpg", ".png", ".gif", ".bmp", ".jpeg" };
        private static readonly string[] SupportedVideoTypes = { ".wmv", ".avi", ".mp4", ".m4v", ".mov", ".mpg", ".mpeg" };
        private static readonly string[] SupportedAudioTypes = { ".wma", ".wav", ".mp3" };

        /// <summary>
        /// Chooses by shape kind: text frame shapes first, then tables, whose cells come back here
        /// through their cell shapes. Any other shape counts 0.
        /// </summary>
        private static int ReplaceTextInShape(string oldText, string replacementText, Microsoft.Office.Interop.PowerPoint.Shape shape, bool matchCase, bool wholeWords, bool replaceAll)
        {
            if (shape.HasTextFrame.ToBool())
            {
                return ReplaceTextInTextFrameShape(oldText, replacementText, shape, matchCase, wholeWords, replaceAll);
            }
            if (shape.HasTable.ToBool())
            {
                return ReplaceTextInTableShape(oldText, replacementText, shape, matchCase, wholeWords, replaceAll);
            }
            return 0;
        }

        private static int ReplaceTextInTableShape(string oldText, string replacementText, Microsoft.Office.Interop.PowerPoint.Shape shape, bool matchCase, bool wholeWords, bool replaceAll)
        {
            // Walks rows, then the cells within each row, in order and adds up their counts. With
            // replaceAll false, it stops at the first cell that produced a replacement.
            int replacements = 0;
            using (shape.Table.DisposeWithReleaseComObject(out var table))
            using (table.Rows.DisposeWithReleaseComObject(out var rows))
            {
                for (int i = 1; i <= rows.Count; i++)
                {
                    using (rows[i].DisposeWithReleaseComObject(out var row))
                    using (row.Cells.DisposeWithReleaseComObject(out var cells))
                    {
                        for (int j = 1; j <= cells.Count; j++)
                        {
                            using (cells[j].DisposeWithReleaseComObject(out var cell))
                            using (cell.Shape.DisposeWithReleaseComObject(out var cellShape))
                            {
                                replacements += ReplaceTextInShape(oldText, replacementText, cellShape, matchCase, wholeWords, replaceAll);

                                if (!replaceAll && replacements > 0)
                                {
                                    break;
                                }
                            }
                        }

                        if (!replaceAll && replacements > 0)
                        {
                            break;
                        }
                    }
                }
            }

            return replacements;
        }

        private static int ReplaceTextInTextFrameShape(string oldText, string replacementText, Microsoft.Office.Interop.PowerPoint.Shape shape, bool matchCase, bool wholeWords, bool replaceAll)
        {
            // Calls TextRange.Replace repeatedly, each time searching after startPosition, and
            // counts one for each range returned until none is returned. Without replaceAll the
            // loop runs once. A frame with no text counts 0.
            int replacements = 0;
            using (shape.TextFrame.DisposeWithReleaseComObject(out var textFrame))
                if (textFrame.HasText.ToBool())
                {
                    using (textFrame.TextRange.DisposeWithReleaseComObject(out var textRange))
                    {
                        var startPosition = 0;
                        do
                        {
                            var replacementTextRange = textRange.Replace(
                                oldText, replacementText,
                                startPosition,
                                matchCase.ToMsoTriState(),
                                wholeWords.ToMsoTriState());

                            if (replacementTextRange == null)
                            {
                                break;
                            }

                            replacements++;
                            // The next search starts after the last character of the inserted
                            // text, so the replacement itself is not searched again. Example:
                            // replacing "a" with "aa" at a match starting at 5 gives start 5 and
                            // length 2, so startPosition is 6 and the search resumes at 7. With an
                            // empty replacement at 5, startPosition is 4 and the search resumes at
                            // 5.
                            startPosition = replacementTextRange.Start + replacementTextRange.Length - 1;

                            // Each returned range is released at once, because it is not wrapped
                            // in a using block.
                            Marshal.ReleaseComObject(replacementTextRange);
                        }
                        while (replaceAll);
                    }
                }

            return replacements;
        }

        /// <summary>
        /// Renames the shape only when both the shape and the new name are non-null. An empty
        /// string is still applied.
        /// </summary>
        private void ChangeShapeName(Microsoft.Office.Interop.PowerPoint.Shape shape, string newName)
        {
            if (shape == null || newName == null)
            {
                return;
            }

            shape.Name = newName;
        }
        #endregion
    }
}
