/*
 * Turns the parsed presentation into flat lists of PresentationNamedItem for slides, shapes,
 * pictures, layouts, slide masters, OLE objects and tables. Each per-slide query targets one slide
 * when given an index above zero. Otherwise it loops over indices 1 to the slide count and
 * concatenates the results. A single slide is found through GetSlideByIndexOrThrow, which reports
 * the valid range when the index is missing. Layout queries either filter by master name or cover
 * every master.
 */
using UiPath.Presentations.PresentationFile.Models;
using UiPath.Presentations.PresentationFile.OpenXml.Models;
using USystemProperties = UiPath.Presentations.Properties.UiPath_Presentations;

namespace UiPath.Presentations.PresentationFile.OpenXml
{
    internal class OpenXmlPresentationNamedItems : IPresentationNamedItems
    {
        private readonly OpenXmlPresentation _presentation;

        public OpenXmlPresentationNamedItems(OpenXmlPresentation presentation)
        {
            _presentation = presentation;
        }

        public IEnumerable<PresentationNamedItem> GetSlideNamedItems()
        {
            // The display name is built from the index, so slide 3 becomes "Slide 3".
            return _presentation.Slides.Select(x => new PresentationNamedItem
            {
                SlideIndex = x.Index,
                Name = $"Slide {x.Index}",
            });
        }

        public IEnumerable<PresentationNamedItem> GetShapesNamedItems(int slideIndex = 0)
        {
            // Zero or a negative index means all slides.
            if (slideIndex > 0)
            {
                return GetSlideShapesInternal(slideIndex);
            }

            var pictures = new List<PresentationNamedItem>();
            // Indexing 1 to Count works because the slide dictionary holds contiguous keys from 1.
            for (var i = 1; i <= _presentation.Slides.Count(); i++)
            {
                pictures.AddRange(GetSlideShapesInternal(i));
            }

            return pictures;
        }

        public IEnumerable<PresentationNamedItem> GetPicturesNamedItems(int slideIndex = 0)
        {
            if (slideIndex > 0)
            {
                return GetSlidePicturesInternal(slideIndex);
            }

            var pictures = new List<PresentationNamedItem>();
            for (var i = 1; i <= _presentation.Slides.Count(); i++)
            {
                pictures.AddRange(GetSlidePicturesInternal(i));
            }

            return pictures;
        }

        public IEnumerable<PresentationNamedItem> GetLayoutsNamedItems(string? slideMaster = null)
        {
            // A null or empty master name means layouts from every master.
            if (!string.IsNullOrEmpty(slideMaster))
            {
                return GetLayoutsFromMasterName(slideMaster!);
            }

            var layouts = new List<PresentationNamedItem>();
            foreach (var master in _presentation.SlideMasters)
            {
                layouts.AddRange(GetLayoutsForMasterObject(master));
            }

            return layouts;
        }

        private IEnumerable<PresentationNamedItem> GetLayoutsFromMasterName(string slideMaster)
        {
            // An unknown master name throws ArgumentException from SlideMaster.
            return GetLayoutsForMasterObject(_presentation.SlideMaster(slideMaster));
        }

        private static IEnumerable<PresentationNamedItem> GetLayoutsForMasterObject(OpenXmlSlideMaster master)
        {
            // Each layout carries its owning master's name, so equally named layouts under
            // different masters stay distinguishable.
            return master.Layouts.Select(x => new PresentationNamedItem
            {
                Name = x.Name,
                SlideMaster = master.Name,
                ItemType = PresentationNamedItemType.Layout
            });
        }

        public IEnumerable<PresentationNamedItem> GetSlideMastersNamedItems()
        {
            return _presentation.SlideMasters.Select(x => new PresentationNamedItem
            {
                Name = x.Name,
                ItemType = PresentationNamedItemType.SlideMaster
            });
        }

        public IEnumerable<PresentationNamedItem> GetOleObjectsNamedItems(int slideIndex = 0)
        {
            if (slideIndex > 0)
            {
                return GetSlideOleObjectsInternal(slideIndex);
            }

            var oleObjects = new List<PresentationNamedItem>();
            for (var i = 1; i <= _presentation.Slides.Count(); i++)
            {
                oleObjects.AddRange(GetSlideOleObjectsInternal(i));
            }

            return oleObjects;
        }

        public IEnumerable<PresentationNamedItem> GetTableNamedItems(int slideIndex = 0)
        {
            if (slideIndex > 0)
            {
                return GetSlideTablesInternal(slideIndex);
            }

            var tables = new List<PresentationNamedItem>();
            for (var i = 1; i <= _presentation.Slides.Count(); i++)
            {
                tables.AddRange(GetSlideTablesInternal(i));
            }

            return tables;
        }

        private IEnumerable<PresentationNamedItem> GetSlidePicturesInternal(int slideIndex)
        {
            // The slide lookup runs immediately and can throw here, but the item mapping runs only
            // when the result is enumerated.
            return GetSlideByIndexOrThrow(slideIndex).Pictures.Select(x => new PresentationNamedItem
            {
                SlideIndex = x.SlideId,
                Name = x.PictureName,
                ItemType = GetType(x)
            });
        }

        private IEnumerable<PresentationNamedItem> GetSlideTablesInternal(int slideIndex)
        {
            return GetSlideByIndexOrThrow(slideIndex).Tables.Select(x => new PresentationNamedItem
            {
                Name = x.TableName,
                SlideIndex = x.SlideId,
                ItemType = PresentationNamedItemType.Table
            });
        }

        /// <summary>
        /// Any picture kind other than audio or video is reported as a picture.
        /// </summary>
        private PresentationNamedItemType GetType(OpenXmlPicture picture) =>
            picture.PictureType switch
            {
                OpenXmlPictureType.Picture => PresentationNamedItemType.Picture,
                OpenXmlPictureType.Audio => PresentationNamedItemType.Audio,
                OpenXmlPictureType.Video => PresentationNamedItemType.Video,
                _ => PresentationNamedItemType.Picture
            };

        private IEnumerable<PresentationNamedItem> GetSlideShapesInternal(int slideIndex)
        {
            return GetSlideByIndexOrThrow(slideIndex).Shapes.Select(x => new PresentationNamedItem
            {
                Name = x.ShapeName,
                SlideIndex = x.SlideId,
                ItemType = PresentationNamedItemType.Shape
            });
        }

        private IEnumerable<PresentationNamedItem> GetSlideOleObjectsInternal(int slideIndex)
        {
            return GetSlideByIndexOrThrow(slideIndex).OleObjects.Select(x => new PresentationNamedItem
            {
                Name = x.ShapeLabel,
                SlideIndex = x.SlideId,
                ItemType = x.ObjectType == OpenXmlOleObjectType.Embedded
                    ? PresentationNamedItemType.EmbeddedOleObject
                    : PresentationNamedItemType.LinkedOleObject
            });
        }

        private OpenXmlSlide GetSlideByIndexOrThrow(int slideIndex)
        {
            // Linear search by Index over all slides.
            var slideOrDefault = _presentation.Slides.FirstOrDefault(x => x.Index == slideIndex);
            if (slideOrDefault is null)
            {
                // The range text is "1 - max", so with 5 slides a request for 7 reports "1 - 5";
                // with no slides GetMaxSlideIndex throws InvalidOperationException instead.
                throw new ArgumentException(string.Format(USystemProperties.SimplePresentation_SlideIndexOutOfRange,
                    slideIndex, $"1 - {_presentation.GetMaxSlideIndex()}"));
            }

            return slideOrDefault;
        }
    }
}
