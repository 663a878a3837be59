/*
 * Extension methods on IPresentationDocumentHandle mirror several IPresentation operations for
 * presentations handled through the Open XML types. Each method checks its arguments, then casts
 * the handle with as to PresentationDocumentHandle and passes its Presentation to a static
 * Internal method on the matching PptDocument class. Because of that cast, only that concrete
 * handle type works. Any other implementation, or a null handle, makes the as expression null, and
 * reading Presentation from it throws NullReferenceException. Defaults and checks do not always
 * match the IPresentation overloads, so the two sets are not interchangeable.
 */
using System.Collections.Generic;
using System.Data;
using System;
using UiPath.CodedWorkflows;
using UiPath.Presentations.Activities.API.Models;
using UiPath.Presentations.Activities.Properties;
using System.Activities.Expressions;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using UiPath.Shared.Activities;
using Resources = UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities;

namespace UiPath.Presentations.Activities.API
{
    public static partial class PresentationsOperations
    {
        /// <summary>
        /// clearExisting defaults to false here, not true as in the IPresentation overload.
        /// textToAdd is passed through unchecked.
        /// </summary>
        public static void AddTextToSlide(this IPresentationDocumentHandle presentation,
                                          int slideNumber,
                                          string contentPlaceholder,
                                          string textToAdd,
                                          bool clearExisting = false)
        {
            slideNumber.ValidatePositiveIntegerOrThrow(Resources.InsertTextInPresentation_SlideIndexGreaterThanZero);
            contentPlaceholder.ValidateNotNullOrEmptyOrThrow(String.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_ShapeNameDisplayName));
            
            
            // A handle of any other type fails here as a NullReferenceException rather than with a
            // validation message, since the checks above cover only the slide number and
            // placeholder.
            PptDocumentAddTextToSlide.AddTextToSlideInternal(
                (presentation as PresentationDocumentHandle).Presentation, slideNumber, contentPlaceholder, textToAdd, clearExisting);
        }
        
        /// <summary>
        /// Only the slide number is checked, and its failure message is the text-insertion one that
        /// most slide-number checks in this file share.
        /// </summary>
        public static void DeleteSlide(this IPresentationDocumentHandle presentation,
                                       int slideNumber)
        {
            slideNumber.ValidatePositiveIntegerOrThrow(Resources.InsertTextInPresentation_SlideIndexGreaterThanZero);
            
            PptDocumentDeleteSlide.DeleteSlideInternal(
                (presentation as PresentationDocumentHandle).Presentation, slideNumber);
        }
        
        /// <summary>
        /// Checks layout before slideMaster, the reverse of the IPresentation overload. The index
        /// is computed from addAs and a base of 1 without the presentation. The returned int? comes
        /// from InsertSlideInternal itself, not from the computed index.
        /// </summary>
        public static int? AddNewSlide(this IPresentationDocumentHandle presentation,
                                       string layout,
                                       InsertPositionType addAs = InsertPositionType.End,
                                       string slideMaster = "(default)")
        {
            layout.ValidateNotNullOrEmptyOrThrow(Resources.InsertSlide_LayoutNameNeeded);
            slideMaster.ValidateNotNullOrEmptyOrThrow(Resources.InsertSlide_SlideMasterNeeded);

            var insertionIndex = PptDocumentInsertSlide.ComputeSlideInsertionIndex(addAs, 1);
            
            return PptDocumentInsertSlide.InsertSlideInternal((presentation as PresentationDocumentHandle).Presentation,
                slideMaster, layout, insertionIndex);
        }
        
        public static int? AddNewSlide(this IPresentationDocumentHandle presentation,
                                       int? insertPosition,
                                       string layout,
                                       InsertPositionType addAs = InsertPositionType.End,
                                       string slideMaster = "(default)")
        {
            layout.ValidateNotNullOrEmptyOrThrow(Resources.InsertSlide_LayoutNameNeeded);
            slideMaster.ValidateNotNullOrEmptyOrThrow(Resources.InsertSlide_SlideMasterNeeded);
            
            // If insertPosition is null, reading .Value throws InvalidOperationException before
            // the positive check runs, so a null position never reaches
            // ComputeSlideInsertionIndex.
            insertPosition.Value.ValidatePositiveIntegerOrThrow(Resources.InsertTextInPresentation_SlideIndexGreaterThanZero);
            // Only the caller's value was checked; the adjusted value returned here goes to
            // InsertSlideInternal without another check.
            insertPosition = PptDocumentInsertSlide.ComputeSlideInsertionIndex(addAs, insertPosition);

            return PptDocumentInsertSlide.InsertSlideInternal((presentation as PresentationDocumentHandle).Presentation,
                slideMaster, layout, insertPosition);
        }
        
        /// <summary>
        /// All eight values reach ReplaceShapeWithDataTableInternal in the order declared here,
        /// with excludeHeaders before behaviour. startRow and startColumn are not range-checked.
        /// </summary>
        public static void AddDataTableToSlide(this IPresentationDocumentHandle presentation,
                                               int slideNumber,
                                               string contentPlaceholder,
                                               DataTable tableToAdd,
                                               bool excludeHeaders,
                                               TableAppendMode behaviour,
                                               int startRow,
                                               int startColumn)
        {
            slideNumber.ValidatePositiveIntegerOrThrow(Resources.InsertTextInPresentation_SlideIndexGreaterThanZero);
            contentPlaceholder.ValidateNotNullOrEmptyOrThrow(String.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_ShapeNameDisplayName));
            tableToAdd.ValidateNotNullOrThrow(String.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_TableToInsertDisplayName));

            PptDocumentReplaceShapeWithDataTable.ReplaceShapeWithDataTableInternal((presentation as PresentationDocumentHandle).Presentation,
                                                         slideNumber, contentPlaceholder, tableToAdd, excludeHeaders, behaviour, startRow, startColumn);
        }
        
        /// <summary>
        /// Fills in start row 0 and start column 1, the same values the IPresentation table
        /// overloads pass.
        /// </summary>
        public static void AddDataTableToSlide(this IPresentationDocumentHandle presentation,
                                               int slideNumber,
                                               string contentPlaceholder,
                                               DataTable tableToAdd,
                                               bool excludeHeaders,
                                               TableAppendMode behaviour)
        {
            slideNumber.ValidatePositiveIntegerOrThrow(Resources.InsertTextInPresentation_SlideIndexGreaterThanZero);
            contentPlaceholder.ValidateNotNullOrEmptyOrThrow(String.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_ShapeNameDisplayName));
            tableToAdd.ValidateNotNullOrThrow(String.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_TableToInsertDisplayName));

            PptDocumentReplaceShapeWithDataTable.ReplaceShapeWithDataTableInternal((presentation as PresentationDocumentHandle).Presentation,
                                                                                   slideNumber, contentPlaceholder, tableToAdd, excludeHeaders, behaviour,
                                                                                   0, 1);
        }
        
        /// <summary>
        /// Only findWhat is checked. Unlike the IPresentation overload, there is no CheckParams
        /// step pairing findWhat with wholeWordsOnly before the replace. The integer from
        /// ReplaceTextInPresentationInternal is passed back unchanged.
        /// </summary>
        public static int ReplaceTextInPresentation(this IPresentationDocumentHandle presentation,
                                                    string findWhat,
                                                    string replaceWith,
                                                    bool matchCase = false,
                                                    bool wholeWordsOnly = false,
                                                    bool replaceAll = true)
        {
            findWhat.ValidateNotNullOrEmptyOrThrow(String.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.FindAndReplaceTextInPresentation_SearchForDisplayName));

            return PptDocumentFindAndReplaceTextInPresentation.ReplaceTextInPresentationInternal((presentation as PresentationDocumentHandle).Presentation, findWhat,
                replaceWith, matchCase, wholeWordsOnly, replaceAll);
        }
        
        /// <summary>
        /// Checks the placeholder before resolving the path, then hands the resolved absolute path,
        /// not imageOrVideoFile, to OpenXmlReplaceShapeWithMediaInternal.
        /// </summary>
        public static void AddImageOrVideoToSlide(this IPresentationDocumentHandle presentation, int slideNumber,
                                                  string contentPlaceholder, string imageOrVideoFile)
        {
            
            slideNumber.ValidatePositiveIntegerOrThrow(Resources.InsertTextInPresentation_SlideIndexGreaterThanZero);
            contentPlaceholder.ValidateNotNullOrEmptyOrThrow(String.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_ShapeNameDisplayName));

            string path = imageOrVideoFile.GetValidAbsolutePath(Resources.EmptyOrNullFilePathException, Resources.InvalidFilePathException, 
                Resources.InvalidCharactersInPath_Exception, Resources.InvalidFilePathException, true);

            PptDocumentReplaceShapeWithMedia.OpenXmlReplaceShapeWithMediaInternal((presentation as PresentationDocumentHandle).Presentation,
                                                         slideNumber, contentPlaceholder, path);
        }
        
        /// <summary>
        /// newShapeName must be non-empty here, unlike in the IPresentation overload, and its
        /// failure message reuses the shape-name display name used for the placeholder. Geometry
        /// goes through CheckSizeAndPosition last, after all the string checks.
        /// </summary>
        public static void AddImageOrVideoToSlide(this IPresentationDocumentHandle presentation, int slideNumber, string contentPlaceholder,
                                                  string imageOrVideoFile, float? left, float? top, float? width, float? height, string newShapeName)
        {
            slideNumber.ValidatePositiveIntegerOrThrow(Resources.InsertTextInPresentation_SlideIndexGreaterThanZero);
            contentPlaceholder.ValidateNotNullOrEmptyOrThrow(String.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_ShapeNameDisplayName));
            string path = imageOrVideoFile.GetValidAbsolutePath(Resources.EmptyOrNullFilePathException, Resources.InvalidFilePathException, 
                Resources.InvalidCharactersInPath_Exception, Resources.InvalidFilePathException, true);
            newShapeName.ValidateNotNullOrEmptyOrThrow(String.Format(Resources.ArgumentShouldNotBeNullMessage,
                Resources.ReplaceShapeWithDataTable_ShapeNameDisplayName));
            
            PptDocumentReplaceShapeWithMedia.CheckSizeAndPosition(left, top, width, height);

            PptDocumentReplaceShapeWithMedia.OpenXmlReplaceShapeWithMediaInternal((presentation as PresentationDocumentHandle).Presentation,
                                                         slideNumber, contentPlaceholder, path, left, top, width, height, newShapeName);
        }
        
        /// <summary>
        /// modifications is a list of ISlideContentModicationModel, a different element type from
        /// the IPresentation overload's IFormatSlideModicationModel, and it is forwarded without a
        /// null check.
        /// </summary>
        public static void FormatSlideContent(this IPresentationDocumentHandle presentation,
                                              int slideNumber,
                                              string contentToModify,
                                              List<ISlideContentModicationModel> modifications)
        {
            slideNumber.ValidatePositiveIntegerOrThrow(Resources.InsertTextInPresentation_SlideIndexGreaterThanZero);
            contentToModify.ValidateNotNullOrEmptyOrThrow(String.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_ShapeNameDisplayName));

            PptDocumentFormatSlideContent.FormatSlideContentInternal((presentation as PresentationDocumentHandle).Presentation, 
                slideNumber, contentToModify, modifications);
        }
    }
}
