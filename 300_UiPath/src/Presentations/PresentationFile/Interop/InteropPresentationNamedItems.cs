/*
 * Lists the named items of an open PowerPoint presentation through COM interop: slides, slide
 * masters, their custom layouts, and shapes sorted into text shapes, OLE objects, tables, and
 * pictures or media. Each COM collection and item is fetched inside a using scope via
 * DisposeWithReleaseComObject, so it is let go before the next one is read. The four shape queries
 * share GetNamedItems, which walks slides and then their shapes and hands each shape to a
 * classifier delegate that appends zero or one item to a shared list. Results are built eagerly
 * into lists, so no COM object is needed after the call returns.
 */
using System;
using System.Collections.Generic;

using Microsoft.Office.Interop.PowerPoint;
using Microsoft.Office.Core;

using UiPath.Presentations.Extensions;
using UiPath.Presentations.Helpers;
using UiPath.Presentations.PresentationFile.Models;

using UiPath.Presentations.Properties;

namespace UiPath.Presentations.PresentationFile.Interop
{
    internal class InteropPresentationNamedItems : IPresentationNamedItems
    {
        /// <summary>
        /// Not released here; InteropPresentationFile releases it in its Dispose.
        /// </summary>
        private readonly Presentation _presentation;

        public InteropPresentationNamedItems(Presentation presentation)
        {
            _presentation = presentation;
        }

        /// <inheritdoc />
        public IEnumerable<PresentationNamedItem> GetSlideNamedItems()
        {
            var result = new List<PresentationNamedItem>();
            using (_presentation.Slides.DisposeWithReleaseComObject(out var slides))
            {
                // COM collections are 1-based, so i runs from 1 to Count inclusive, and the label
                // reuses that number; the third slide is labelled with SlideLabel followed by a
                // space and 3. ItemType is not set and keeps the enum's default value.
                for (int i = 1; i <= slides.Count; i++)
                {
                    result.Add(new PresentationNamedItem
                    {
                        SlideIndex = i,
                        Name = $"{UiPath_Presentations.SlideLabel} {i}"
                    });
                }
            }

            return result;
        }

        /// <inheritdoc />
        public IEnumerable<PresentationNamedItem> GetLayoutsNamedItems(string slideMaster = null)
        {
            // A null or empty slideMaster collects layouts from every design; otherwise only
            // designs whose Name equals it exactly, case included, contribute.
            var result = new List<PresentationNamedItem>();
            using (_presentation.Designs.DisposeWithReleaseComObject(out var designs))
            {
                for (int i = 1; i <= designs.Count; i++)
                {
                    // The continue on a skipped design leaves this using block, so skipped designs
                    // are released too.
                    using (designs[i].DisposeWithReleaseComObject(out var design))
                    {
                        if (ShouldSkip(slideMaster, design.Name))
                        {
                            continue;
                        }

                        result.AddRange(GetLayoutNamedItems(design));
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Reads every custom layout of the design's slide master and tags each one with the
        /// master's name, which lets callers group layouts by master; the two usings release the
        /// layouts collection and then the master in reverse order.
        /// </summary>
        private static IEnumerable<PresentationNamedItem> GetLayoutNamedItems(Design design)
        {
            var result = new List<PresentationNamedItem>();
            using (design.SlideMaster.DisposeWithReleaseComObject(out var slideMaster))
            using (slideMaster.CustomLayouts.DisposeWithReleaseComObject(out var customLayouts))
            {
                for (int i = 1; i <= customLayouts.Count; i++)
                {
                    using (customLayouts[i].DisposeWithReleaseComObject(out var customLayout))
                    {
                        result.Add(new PresentationNamedItem
                        {
                            Name = customLayout.Name,
                            SlideMaster = slideMaster.Name,
                            ItemType = PresentationNamedItemType.Layout
                        });
                    }
                }
            }

            return result;
        }

        /// <inheritdoc />
        public IEnumerable<PresentationNamedItem> GetSlideMastersNamedItems()
        {
            var result = new List<PresentationNamedItem>();
            using (_presentation.Designs.DisposeWithReleaseComObject(out var designs))
            {
                for (int i = 1; i <= designs.Count; i++)
                {
                    using (designs[i].DisposeWithReleaseComObject(out var design))
                    {
                        // Uses the design name, the same value GetLayoutsNamedItems compares its
                        // slideMaster filter against, so a name taken from this list selects that
                        // design's layouts.
                        result.Add(new PresentationNamedItem
                        {
                            ItemType = PresentationNamedItemType.SlideMaster,
                            Name = design.Name
                        });
                    }
                }
            }

            return result;
        }

        /// <inheritdoc />
        public IEnumerable<PresentationNamedItem> GetShapesNamedItems(int slideIndex = 0)
            => GetNamedItems(AddIfTextSupportingShape, slideIndex);

        /// <inheritdoc />
        public IEnumerable<PresentationNamedItem> GetOleObjectsNamedItems(int slideIndex = 0)
            => GetNamedItems(AddIfOleObject, slideIndex);

        /// <inheritdoc />
        public IEnumerable<PresentationNamedItem> GetTableNamedItems(int slideIndex = 0)
            => GetNamedItems(AddIfTable, slideIndex);

        /// <inheritdoc />
        public IEnumerable<PresentationNamedItem> GetPicturesNamedItems(int slideIndex = 0)
            => GetNamedItems(AddIfPicture, slideIndex);

        /// <summary>
        /// Media shapes become Audio when their media type is sound and Video otherwise, plain
        /// pictures become Picture, and placeholders count only when their type is bitmap, picture
        /// or media clip; every other shape type adds nothing.
        /// </summary>
        private static void AddIfPicture(Slide slide, List<PresentationNamedItem> result, Shape shape)
        {
            switch (shape.Type)
            {
                case MsoShapeType.msoMedia:
                    result.Add(new PresentationNamedItem
                    {
                        Name = shape.Name,
                        ItemType = shape.MediaType == PpMediaType.ppMediaTypeSound
                            ? PresentationNamedItemType.Audio
                            : PresentationNamedItemType.Video,
                        SlideIndex = slide.SlideIndex
                    });
                    break;
                case MsoShapeType.msoPicture:
                    result.Add(new PresentationNamedItem
                    {
                        Name = shape.Name,
                        ItemType = PresentationNamedItemType.Picture,
                        SlideIndex = slide.SlideIndex
                    });
                    break;
                case MsoShapeType.msoPlaceholder:
                    // Bitmap and picture placeholders share one item type, and the media clip test
                    // below runs only when this one fails.
                    if (shape.GetPlaceholderType() is PpPlaceholderType.ppPlaceholderBitmap or PpPlaceholderType.ppPlaceholderPicture)
                    {
                        result.Add(new PresentationNamedItem
                        {
                            Name = shape.Name,
                            ItemType = PresentationNamedItemType.PlaceholderPicture,
                            SlideIndex = slide.SlideIndex
                        });
                    }
                    else if (shape.GetPlaceholderType() == PpPlaceholderType.ppPlaceholderMediaClip)
                    {
                        result.Add(new PresentationNamedItem
                        {
                            Name = shape.Name,
                            ItemType = PresentationNamedItemType.PlaceholderMedia,
                            SlideIndex = slide.SlideIndex
                        });
                    }
                    break;
            }
        }

        private static void AddIfTable(Slide slide, List<PresentationNamedItem> result, Shape shape)
        {
            // A shape that already holds a table is reported as Table; an empty table placeholder
            // is reported as PlaceholderTable instead.
            if (shape.HasTable == MsoTriState.msoTrue)
            {
                result.Add(new PresentationNamedItem
                {
                    Name = shape.Name,
                    ItemType = PresentationNamedItemType.Table,
                    SlideIndex = slide.SlideIndex
                });
            }
            else if (shape.GetPlaceholderType() == PpPlaceholderType.ppPlaceholderTable)
            {
                result.Add(new PresentationNamedItem
                {
                    Name = shape.Name,
                    ItemType = PresentationNamedItemType.PlaceholderTable,
                    SlideIndex = slide.SlideIndex
                });
            }
        }

        private static void AddIfOleObject(Slide slide, List<PresentationNamedItem> result, Shape shape)
        {
            // Only msoEmbeddedOLEObject is labelled embedded; the other types in OleShapeTypes,
            // linked and control objects, are both labelled OleObjectLinked.
            if (InteropShapeTypes.OleShapeTypes.Contains(shape.Type))
            {
                result.Add(new PresentationNamedItem
                {
                    Name = shape.Name, 
                    ItemType = shape.Type == MsoShapeType.msoEmbeddedOLEObject
                        ? PresentationNamedItemType.OleObjectEmbedded
                        : PresentationNamedItemType.OleObjectLinked,
                    SlideIndex = slide.SlideIndex
                });
            }
            else if (shape.GetPlaceholderType() == PpPlaceholderType.ppPlaceholderObject && shape.HasTextFrame == MsoTriState.msoFalse)
            {
                result.Add(new PresentationNamedItem
                {
                    Name = shape.Name, 
                    ItemType = PresentationNamedItemType.PlaceholderObject,
                    SlideIndex = slide.SlideIndex
                });
            }
        }
        
        /// <summary>
        /// Any shape with a text frame qualifies, placeholders included, whatever its shape type.
        /// </summary>
        private static void AddIfTextSupportingShape(Slide slide, List<PresentationNamedItem> result, Shape shape)
        {
            if (shape.HasTextFrame == MsoTriState.msoTrue)
            {
                result.Add(new PresentationNamedItem
                {
                    Name = shape.Name, ItemType = PresentationNamedItemType.Shape, SlideIndex = slide.SlideIndex
                });
            }
        }
        
        /// <summary>
        /// A slideIndex of 0 or below visits every slide, while a positive value visits only that
        /// slide; with three slides, slideIndex 2 reads only slide 2, and slideIndex 5 returns an
        /// empty list.
        /// </summary>
        private IEnumerable<PresentationNamedItem> GetNamedItems(
            System.Action<Slide, List<PresentationNamedItem>, Shape> action, int slideIndex = 0)
        {
            var result = new List<PresentationNamedItem>();
            using (_presentation.Slides.DisposeWithReleaseComObject(out var slides))
            {
                for (int i = 1; i <= slides.Count; i++)
                {
                    // The skip test runs before slides[i] is fetched, so filtered-out slides never
                    // create COM objects that would then need releasing.
                    if (ShouldSkip(slideIndex, i))
                    {
                        continue;
                    }
            
                    using (slides[i].DisposeWithReleaseComObject(out var slide))
                    using (slide.Shapes.DisposeWithReleaseComObject(out var shapes))
                    {
                        for (int j = 1; j <= shapes.Count; j++)
                        {
                            using (shapes[j].DisposeWithReleaseComObject(out var shape))
                            {
                                // The slide is passed along so the classifier can stamp its
                                // SlideIndex; the shape is released right after the call, which is
                                // why the classifiers copy only plain values into the result.
                                action(slide, result, shape);
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Null or empty search text matches every master.
        /// </summary>
        private static bool ShouldSkip(string searchedSlideMasterName, string currentSlideMasterName) 
            => !searchedSlideMasterName.IsNullOrEmpty() && searchedSlideMasterName != currentSlideMasterName;

        /// <summary>
        /// A search index of 0 or less matches every slide.
        /// </summary>
        private static bool ShouldSkip(int searchedSlideIndex, int currentSlideIndex) 
            => searchedSlideIndex > 0 && searchedSlideIndex != currentSlideIndex;
    }
}
