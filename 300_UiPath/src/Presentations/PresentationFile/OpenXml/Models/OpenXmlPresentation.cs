/*
 * Builds an in-memory index of a presentation package's slides and slide masters once, in the
 * constructor, so later lookups never walk the package again. Slides are keyed by their 1-based
 * position in the slide id list and masters by name. Slide and SlideMaster throw ArgumentException
 * with a localized message when the key is absent, rather than KeyNotFoundException.
 */
using DocumentFormat.OpenXml.Packaging;

using USystemProperties = UiPath.Presentations.Properties.UiPath_Presentations;

namespace UiPath.Presentations.PresentationFile.OpenXml.Models
{
    internal class OpenXmlPresentation
    {
        private readonly PresentationPart _presentationPart;
        /// <summary>
        /// Keys are 1-based positions: the third entry of the slide id list is stored under 3.
        /// </summary>
        private readonly Dictionary<int, OpenXmlSlide> _slidesDictionary = new();
        /// <summary>
        /// Keyed by master name; Dictionary.Add throws on a duplicate key, so two masters with the
        /// same Name make construction fail.
        /// </summary>
        private readonly Dictionary<string, OpenXmlSlideMaster> _slideMasterDictionary = new();

        public IEnumerable<OpenXmlSlide> Slides => _slidesDictionary.Values;

        public IEnumerable<OpenXmlSlideMaster> SlideMasters => _slideMasterDictionary.Values;

        public OpenXmlPresentation(PresentationDocument currentPresentation)
        {
            _presentationPart = currentPresentation.PresentationPart;
            LoadSlides();
            LoadLayouts();
        }

        public OpenXmlSlideMaster SlideMaster(string slideMasterName)
        {
            if (!_slideMasterDictionary.ContainsKey(slideMasterName))
            {
                throw new ArgumentException(string.Format(USystemProperties.SimplePresentation_SlideMasterNotFound, slideMasterName));
            }

            return _slideMasterDictionary[slideMasterName];
        }
        
        public OpenXmlSlide Slide(int slideIndex)
        {
            if (!_slidesDictionary.ContainsKey(slideIndex))
            {
                throw new ArgumentException(string.Format(USystemProperties.SimplePresentation_SlideNotFound, slideIndex));
            }

            return _slidesDictionary[slideIndex];
        }


        private void LoadLayouts()
        {
            foreach (var slideMaster in _presentationPart.SlideMasterParts)
            {
                var slideMasterToAdd = new OpenXmlSlideMaster(slideMaster);
                _slideMasterDictionary.Add(slideMasterToAdd.Name, slideMasterToAdd);
            }
        }

        private void LoadSlides()
        {
            var slideIdList = _presentationPart.Presentation.SlideIdList;
            // With no slide id list the dictionary stays empty, so Slides yields nothing and
            // Slide(n) throws for every n.
            if (slideIdList == null)
            {
                return;
            }

            for (var i = 0; i < slideIdList.Count(); i++)
            {
                
                var currentSlide = GetSlideFromIndex(slideIdList, i);
                // i is the 0-based list position; storing i + 1 keeps indices contiguous from 1 to
                // Count, which the named-items loops rely on.
                var slideIndex = i + 1;
                _slidesDictionary.Add(slideIndex, new OpenXmlSlide(currentSlide, slideIndex));
            }
        }

        private DocumentFormat.OpenXml.Presentation.Slide GetSlideFromIndex(DocumentFormat.OpenXml.Presentation.SlideIdList items, int i)
        {
            var openXmlElement = (DocumentFormat.OpenXml.Presentation.SlideId)items.ElementAt(i);
            // The slide id entry only holds a relationship id; the actual slide lives in the part
            // it points to.
            var part = _presentationPart.GetPartById(openXmlElement.RelationshipId!);

            if (part is SlidePart slidePart)
            {
                var slide = slidePart.Slide;
                if (slide is not null)
                {
                    return slide;
                }
            }

            // Any entry that does not resolve to a slide part with a loaded slide aborts the whole
            // load with a malformed-presentation error.
            throw new ArgumentException(USystemProperties.OpenXml_MalformedPresentation);
        }
    }
}
