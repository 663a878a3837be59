using System;
using System.Linq;
using System.Collections.Generic;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using UiPath.Presentations.Extensions;
using ExceptionProperties = UiPath.Presentations.Properties.UiPath_Presentations;
using Shape = DocumentFormat.OpenXml.Presentation.Shape;
using TextBody = DocumentFormat.OpenXml.Presentation.TextBody;

namespace UiPath.Presentations
{
    /// <summary>
    /// Wraps one presentation opened for editing. Public slide positions follow the order of the
    /// slide id list, not the order of the parts.
    /// </summary>
    public sealed class PptOpenXmlDocument : IPptOpenXmlDocument, IDisposable
    {
        /// <summary>
        /// The DocumentFormat.OpenXml.Packaging.PresentationDocument wrapped by this object.
        /// </summary>
        internal PresentationDocument PresentationDocument { get; }

        readonly PresentationDocument _presentationDocument;
        readonly string _presentationPath;

        /// <summary>
        /// Initializes a new instance of the PptOpenXmlDocument class based on a specified PresentationDocument object.
        /// </summary>
        /// <param name="presentationPath">The path to the PPT file to be modified.</param>
        public PptOpenXmlDocument(string presentationPath)
        {
            if (presentationPath == null) throw new ArgumentNullException(nameof(presentationPath));

            // Opened editable, so edits go back to the same file.
            _presentationDocument = PresentationDocument.Open(presentationPath, true);

            if (_presentationDocument == null)
            {
                throw new PptOpenXmlException(ExceptionProperties.PptDocument_ErrorOpeningTheFile);
            }

            PresentationDocument = _presentationDocument;
            _presentationPath = presentationPath;
        }

        /// <summary>
        /// Replaces all the occurrences of the given text with a different value.
        /// </summary>
        /// <param name="oldText">Original text to be replaced</param>
        /// <param name="newText">New tex for replacing</param>
        /// <param name="matchCase">Match search result based on the case of the search word.</param>
        /// <param name="wholeWordsOnly">Include only entire words.</param>
        /// <param name="replaceAll"> true to replace all occurrences at once; false to stop after the first slide with a replacement. </param>
        /// <returns>Returns the number of affected texts.</returns>
        public int ReplaceTextInPresentation(string oldText, string newText, bool matchCase, bool wholeWordsOnly, bool replaceAll)
        {
            var presentationPart = _presentationDocument.PresentationPart;
            var slideIds = presentationPart.Presentation.SlideIdList.ChildElements;
            var totalReplacements = 0;

            // Slides are visited in slide id list order, and i is passed as a 0-based order. The
            // loop bound counts slide parts, so the part count must equal the slide id count.
            for (var i = 0; i < _presentationDocument.PresentationPart.SlideParts.Count(); i++)
            {
                var relationshipId = (slideIds[i] as SlideId).RelationshipId;
                var slidePart = (SlidePart) presentationPart.GetPartById(relationshipId);
                var document = new PptOpenXmlSlide(this, _presentationPath, slidePart.Slide, i);
                totalReplacements += document.ReplaceText(oldText, newText, matchCase, wholeWordsOnly, replaceAll);

                // Stop after the first occurrence, unless we're replacing everything at once
                if (!replaceAll && totalReplacements > 0)
                {
                    // With replaceAll false, the loop ends after the first slide reporting any
                    // replacement, and later slides stay untouched. That one slide may still
                    // report more than one.
                    break;
                }
            }

            // Saved even when nothing was replaced.
            presentationPart.Presentation.Save();

            return totalReplacements;
        }

        /// <summary>
        /// Inserts a new slide into an existing PowerPoint document.
        /// </summary>
        /// <param name="position">The 1-based position where to insert the slide (relative to other slides). Set it to null to append the slide at the end.</param>
        /// <param name="slideMaster">It will take the first slide master found in the current presentation. To take a specific slide, pass the name it has in the Theme attribute in the UI.</param>
        /// <param name="slideLayout">The new slide's layout. To take a specific slide layout, pass the name it has in the Header attribute in the UI.</param>
        /// <returns>The PptOpenXmlSlide object representing the new slide.</returns>
        public IPptOpenXmlSlide InsertSlide(int? position, string slideMaster, string slideLayout)
        {
            var presentationPart = _presentationDocument.PresentationPart;
            if (presentationPart == null)
            {
                throw new InvalidOperationException(string.Format(
                    ExceptionProperties.PptDocument_Error_InvalidDocument_PresentationPartNull, _presentationPath));
            }

            // Get slide master part
            var selectedSlideMasterPart = GetSlideMasterPart(slideMaster);

            // Get selected slide layout 
            var selectedSlideLayoutPart = GetSlideLayout(selectedSlideMasterPart, slideLayout);

            // Create new slide part (once the layout is found, so that a failed insert leaves no slide part)
            var newSlide = new DocumentFormat.OpenXml.Presentation.Slide();
            // The slide part is created and saved first so that CloneSlideLayout can add the
            // layout relationship and write into its Slide.
            var newSlidePart = presentationPart.AddNewPart<SlidePart>();
            newSlide.Save(newSlidePart);

            // Get Id of selected Layout
            var relSlideLayoutpartId = selectedSlideMasterPart.GetIdOfPart(selectedSlideLayoutPart);

            // The slide reuses the relationship id the master already uses for this layout.
            CloneSlideLayout(newSlidePart, selectedSlideLayoutPart, relSlideLayoutpartId);

            var presentation = presentationPart.Presentation;

            var slideIdList = presentation.SlideIdList;
            if (slideIdList == null)
            {
                slideIdList = new SlideIdList();
                presentation.SlideIdList = slideIdList;
            }

            var slideCount = slideIdList.Count();

            // A position equal to slideCount is accepted and inserts before the current last
            // slide, so appending needs a null position. Only the upper bound is checked here.
            if (position != null && position > slideCount)
            {
                throw new InvalidOperationException(
                    string.Format(ExceptionProperties.PptDocument_InsertSlide_Error_PositionNotFound, position, slideCount));
            }

            // Slide ids start at 256, the lowest the format allows. Each new id is one above the
            // current maximum: ids 256, 257 and 260 give 261. A freed id is reused only if it was
            // the maximum.
            var maxSlideId =
                (slideIdList.ChildElements.Count == 0)
                    ? 256
                    : slideIdList.ChildElements.Cast<SlideId>().Max(x => x.Id.Value) + 1;

            var createdSlideReference = 0;

            if (position == null)
            {
                var newSlideId = slideIdList.AppendChild(new SlideId());
                newSlideId.Id = maxSlideId;
                newSlideId.RelationshipId = presentationPart.GetIdOfPart(newSlidePart);

                // The reference handed to the slide wrapper is the 1-based position of the new
                // slide.
                createdSlideReference = slideCount + 1;
            }
            else
            {
                // position is 1-based, so the new id goes before the slide now at that position,
                // which moves down by one.
                var slideCurrent = (slideIdList.ChildElements[(int) position - 1] as SlideId);
                var slideNew = slideIdList.InsertBefore(new SlideId(), slideCurrent);
                slideNew.Id = maxSlideId;
                slideNew.RelationshipId = presentationPart.GetIdOfPart(newSlidePart);

                createdSlideReference = (int) position;
            }

            presentation.Save();
            // The part's own slide: the one saved into it above is not attached to the part.
            return new PptOpenXmlSlide(this, _presentationPath, newSlidePart.Slide, createdSlideReference);
        }

        /// <summary>
        /// Delete a slide from a presentation.
        /// </summary>
        /// <param name="position">The position where to remove from (relative to other slides). Set it to 0 if it is the first slide.</param>
        public void DeleteSlide(int? position)
        {
            var presentationPart = _presentationDocument.PresentationPart;
            if (presentationPart == null)
            {
                throw new InvalidOperationException(string.Format(
                    ExceptionProperties.PptDocument_Error_InvalidDocument_PresentationPartNull, _presentationPath));
            }

            var argPresentation = presentationPart.Presentation;
            var presentationSlideIdList = argPresentation.SlideIdList;
            var slideCount = presentationSlideIdList.Count();
            // Unlike InsertSlide, position here is 0-based. The error message reports it 1-based
            // as position + 1.
            if (position != null && position >= slideCount)
            {
                throw new InvalidOperationException(string.Format(
                    ExceptionProperties.PptDocument_DeleteSlide_Error_PositionNotFound, (position + 1).ToString(),
                    slideCount.ToString()));
            }

            var slideId = presentationSlideIdList.ChildElements[(int) position] as SlideId;
            // The relationship id is read before the entry is removed, because it is still needed
            // to clear custom shows and to find the part to delete.
            var slideRelId = slideId.RelationshipId;
            presentationSlideIdList.RemoveChild(slideId);

            // Remove the deleted slide from the custom slide shows that reference it.
            if (argPresentation.CustomShowList != null)
            {
                // Custom show entries refer to slides by this same relationship id, so they are
                // cleared before the part goes away.
                RemoveSlideFromCustomShowList(presentationPart, slideRelId);
            }

            // The list is saved without the slide's entry before the part is deleted.
            argPresentation.Save();
            var slideIdPart = presentationPart.GetPartById(slideRelId) as SlidePart;
            presentationPart.DeletePart(slideIdPart);
        }

        /// <summary>
        /// Return the count of the slide from a presentation.
        /// </summary>
        /// <returns>Return the count of the slide.</returns>
        public int CountSlides()
        {
            if (_presentationDocument == null)
            {
                throw new ArgumentNullException("presentationDocument");
            }

            var cnt = 0;
            if (_presentationDocument.PresentationPart != null)
            {
                // Counts slide parts, not slide id entries. Returns 0 when there is no
                // presentation part.
                cnt = _presentationDocument.PresentationPart.SlideParts.Count();
            }

            return cnt;
        }

        /// <summary>
        /// Returns a slide, based on a given index
        /// </summary>
        /// <param name="slidePosition"></param>
        /// <returns></returns>
        public IPptOpenXmlSlide GetSlideByPosition(int slidePosition)
        {
            var presentationPart = _presentationDocument.PresentationPart;
            if (presentationPart == null || presentationPart.Presentation == null)
            {
                throw new PptOpenXmlException(
                    string.Format(ExceptionProperties.PptDocument_Error_InvalidDocument_PresentationPartNull,
                        _presentationPath));
            }

            var presentation = presentationPart.Presentation;

            if (presentation.SlideIdList == null)
            {
                throw new PptOpenXmlException(
                    string.Format(ExceptionProperties.PptDocument_Error_InvalidDocument_SlideIdsNull,
                        _presentationPath));
            }

            var slideIdCollection = presentation.SlideIdList.ChildElements;
            // slidePosition is 1-based, so one past the count fails here.
            if (slidePosition > slideIdCollection.Count)
            {
                throw new PptOpenXmlException(string.Format(ExceptionProperties.PptDocument_Error_SlideIndexNotFound,
                    slidePosition, _presentationPath));
            }

            var slideId = (slideIdCollection[slidePosition - 1] as SlideId);
            var slideRelId = slideId.RelationshipId;

            var slidePart = (SlidePart) presentationPart.GetPartById(slideRelId);
            if (slidePart == null || slidePart.Slide == null)
            {
                throw new PptOpenXmlException(string.Format(
                    ExceptionProperties.PptDocument_Error_SlidePartIdNull, _presentationPath, slideRelId));
            }

            return new PptOpenXmlSlide(this, _presentationPath, slidePart.Slide, slidePosition);
        }

        /// <summary>
        /// Updates the presentation part.
        /// </summary>
        public void SaveChages()
        {
            // Only the presentation part is saved here, not slide parts.
            _presentationDocument.PresentationPart.Presentation.Save();
        }

        public void Dispose()
        {
            // The package was opened editable, so disposing it writes pending changes to the file.
            _presentationDocument.Dispose();
        }

        internal SlideMasterPart GetSlideMasterPart(string slideMaster)
        {
            var smp = _presentationDocument.PresentationPart.SlideMasterParts;

            if (smp == null || !smp.Any())
            {
                throw new PptOpenXmlException(
                    string.Format(ExceptionProperties.PptDocument_Error_NoSlideMasters, _presentationPath));
            }

            if (slideMaster == null || slideMaster.IsDefaultSlideMaster())
            {
                // With no name or the default name, the master whose theme name sorts first is
                // taken, not the first in file order. Masters without a theme name sort ahead of
                // named ones.
                return smp.OrderBy(smp => smp?.ThemePart?.Theme?.Name?.Value).First();
            }

            foreach (var slideMasterPart in smp)
            {
                // A master without a theme name stops the whole search, even if a later master
                // would match. Names are compared exactly, with case.
                var input = slideMasterPart?.ThemePart?.Theme?.Name ??
                    throw new PptOpenXmlException(ExceptionProperties.OpenXml_MalformedPresentation);
                if (slideMaster == input)
                {
                    return slideMasterPart;
                }
            }

            throw new PptOpenXmlException(string.Format(
                ExceptionProperties.PptDocument_Error_SlideMasterNotFound, slideMaster, _presentationPath));
        }

        internal SlideLayoutPart GetSlideLayout(SlideMasterPart slideMasterPart, string slideLayout)
        {
            // The theme name only feeds the error message, but a master without one throws before
            // any layout is searched.
            var sMasterName = slideMasterPart?.ThemePart?.Theme?.Name ??
                              throw new PptOpenXmlException(ExceptionProperties.OpenXml_MalformedPresentation);
            foreach (var slideLayoutPart in slideMasterPart.SlideLayoutParts)
            {
                var layoutName = slideLayoutPart.SlideLayout?.CommonSlideData?.Name?.Value;
                // The layout name must match exactly, with case, and the first match wins. A null
                // slideLayout matches a layout with no name.
                if (slideLayout == layoutName)
                {
                    return slideLayoutPart;
                }
            }

            throw new PptOpenXmlException(string.Format(
                ExceptionProperties.PptDocument_Error_SlideLayoutNotFound, slideLayout, sMasterName,
                _presentationPath));
        }

        /// <summary>
        /// Gives the new slide its layout's shapes. Relationships are added first, then a copy of
        /// the layout's shape tree. Date, footer, slide number and object placeholders are removed,
        /// and every text body is emptied.
        /// </summary>
        static void CloneSlideLayout(SlidePart newSlidePart, SlideLayoutPart slideLayoutPart,
            string slideLayoutPartId)
        {
            newSlidePart.AddPart(slideLayoutPart, slideLayoutPartId);
            // Cloned, so the slide and the layout never share elements.
            newSlidePart.Slide.CommonSlideData =
                (CommonSlideData) slideLayoutPart.SlideLayout.CommonSlideData.Clone();

            foreach (var imagePart in slideLayoutPart.ImageParts)
            {
                // Image parts keep the ids the layout uses, so image references inside the cloned
                // shapes still resolve from the slide.
                newSlidePart.AddPart(imagePart, slideLayoutPart.GetIdOfPart(imagePart));
            }

            newSlidePart.Slide.Save();

            // Materialized with ToList so shapes can be removed while looping.
            var allShapes = newSlidePart.Slide.Descendants<Shape>().ToList();

            foreach (var shape in allShapes)
            {
                var placeholder = false;
                var allPlaceholders = shape.Descendants<PlaceholderShape>().ToList();
                foreach (var placeholderShape in allPlaceholders)
                {
                    if (placeholderShape != null && placeholderShape.Type != null && placeholderShape.Type
                            .HasValue)
                    // The day and date placeholders and the slide number placeholder do not keep a copy of the text they display, 
                    // and they cannot be moved or deleted, but they can be formatted.
                    {
                        switch (placeholderShape.Type.Value)
                        {
                            case var _ when placeholderShape.Type.Value == PlaceholderValues.DateAndTime:
                            case var _ when placeholderShape.Type.Value == PlaceholderValues.Footer:
                            case var _ when placeholderShape.Type.Value == PlaceholderValues.SlideNumber:
                            case var _ when placeholderShape.Type.Value == PlaceholderValues.Object:
                                placeholder = true;
                                break;
                        }
                    }
                }

                if (placeholder) // Delete footer, page number, date and object shapes
                {
                    shape.Remove();
                }

                var allTextBodies = shape.Descendants<TextBody>().ToList();
                foreach (var textBody in allTextBodies)
                {
                    var allParagraphs = textBody.Descendants<Paragraph>().ToList();
                    foreach (var paragraph in allParagraphs)
                    {
                        paragraph.Remove();
                    }

                    // Each text body gets one empty paragraph because a text body needs at least
                    // one. This drops the layout's prompt text.
                    var paragraphNull = new Paragraph();
                    var endParagraphRunProperties1 = new EndParagraphRunProperties { Language = "en-US" };
                    paragraphNull.Append(endParagraphRunProperties1);
                    textBody.Append(paragraphNull);
                }
            }

            newSlidePart.Slide.Save();
        }

        static void RemoveSlideFromCustomShowList(PresentationPart presentationPart, string slideRelId)
        {
            foreach (var customSlideShowItem in presentationPart.Presentation.CustomShowList
                .Elements<CustomShow>())
            {
                if (customSlideShowItem.SlideList != null)
                {
                    // Matches are collected first and removed afterwards, so the slide list does
                    // not change while Elements is being enumerated.
                    var slideListEntryToRemove = new LinkedList<SlideListEntry>();
                    foreach (var slideListEntry in customSlideShowItem.SlideList.Elements<SlideListEntry>()
                    )
                    {
                        if (slideListEntry.Id != null && slideListEntry.Id == slideRelId)
                        {
                            slideListEntryToRemove.AddLast(slideListEntry);
                        }
                    }

                    foreach (var slideListEntry in slideListEntryToRemove)
                    {
                        customSlideShowItem.SlideList.RemoveChild(slideListEntry);
                    }
                }
            }
        }
    }
}
