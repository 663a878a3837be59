/*
 * Extension methods on IPresentation give coded workflows direct calls for slide editing, content
 * insertion, find and replace, saving, macros and sensitivity labels. Each method first checks its
 * arguments, pairing every check with a resource string for its message. Only after those checks
 * does it forward to a static Internal method on the activity class for the same job, so a check
 * that throws stops the call before that method runs. No state is kept between calls; the
 * IPresentation passed in carries all of it. Overloads differ in which optional values they
 * forward and which defaults they fill in for the rest.
 */
using System.Collections.Generic;
using System.Data;
using System;
using UiPath.CodedWorkflows;
using UiPath.Presentations.Activities.API.Models;
using UiPath.Presentations.Activities.Properties;
using System.Collections;
using System.Activities.Expressions;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using UiPath.Shared.Activities;
using UiPath.Presentations.Activities;
using Resources = UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities;

namespace UiPath.Presentations.Activities.API
{
    public static partial class PresentationsOperations
    {
        /// <summary>
        /// Only the slide number is checked; the presentation goes to DeleteSlideInternal as given.
        /// </summary>
        public static void DeleteSlide(this IPresentation presentation, int slideNumber)
        {
            
            slideNumber.ValidatePositiveIntegerOrThrow(Resources.DeleteSlide_PositionGreaterThanZero);

            // The Activities. prefix is needed because this method's own name, DeleteSlide, would
            // otherwise be found first and hide the activity class of the same name.
            Activities.DeleteSlide.DeleteSlideInternal(presentation, slideNumber);
        }

        /// <summary>
        /// Both presentations are checked before the copy. The slide indexes go to
        /// CopyPasteSlideInternal unchanged, and move, false by default, is passed straight
        /// through.
        /// </summary>
        public static void CopyPasteSlide(this IPresentation sourcePresentation, IPresentation destinationPresentation, int slideToCopy, int whereToInsert, bool move = false)
        {
            sourcePresentation.ValidateNotNullOrThrow(Resources.CopyPasteSlide_SourceIsInvalid);
            destinationPresentation.ValidateNotNullOrThrow(Resources.CopyPasteSlide_DestinationIsInvalid);
            slideToCopy.ValidateNotNullOrThrow(Resources.CopyPasteSlide_InvalidSourceSlideIndex);
            whereToInsert.ValidateNotNullOrThrow(Resources.CopyPasteSlide_InvalidDestinationSlideIndex);

            // The Activities. qualifier is needed for the same reason as in DeleteSlide: the
            // method name CopyPasteSlide matches the class name.
            Activities.CopyPasteSlide.CopyPasteSlideInternal(sourcePresentation, destinationPresentation, slideToCopy,
                whereToInsert, move);
        }
        
        /// <summary>
        /// The checks run in the order slideMaster, layout, presentation, so when several arguments
        /// are bad the first one decides the message. The string "(default)" is sent when no master
        /// is named.
        /// </summary>
        public static int AddNewSlide(this IPresentation presentation, string layout, InsertPositionType addAs = InsertPositionType.End, string slideMaster = "(default)")

        {
            slideMaster.ValidateNotNullOrEmptyOrThrow(Resources.InsertSlide_SlideMasterNeeded);
            layout.ValidateNotNullOrEmptyOrThrow(Resources.InsertSlide_LayoutNameNeeded);
            presentation.ValidateNotNullOrThrow(Resources.CopyPasteSlide_SourceIsInvalid);

            // The position comes from addAs alone, with 1 passed as the base. The computed index,
            // not a caller value, is what the next line validates, so a result below 1 is checked
            // before any slide is inserted. The same index is returned after insertion.
            var insertPosition = InsertSlide.ComputeSlideInsertionIndex(presentation, addAs, 1);
            insertPosition.ValidatePositiveIntegerOrThrow(Resources.InsertSlide_PositionGreaterThanZero);

            InsertSlide.InsertSlideInternal(presentation, slideMaster, layout, insertPosition);

            return insertPosition;
        }
        
        /// <summary>
        /// The caller's insertPosition is validated first and is then replaced by whatever
        /// ComputeSlideInsertionIndex makes of it with addAs. The adjusted value is not checked
        /// again, and it is both the index sent to InsertSlideInternal and the value returned.
        /// </summary>
        public static int AddNewSlide(this IPresentation presentation, string layout, int insertPosition, InsertPositionType addAs = InsertPositionType.End, string slideMaster = "(default)")
        {
            slideMaster.ValidateNotNullOrEmptyOrThrow(Resources.InsertSlide_SlideMasterNeeded);
            layout.ValidateNotNullOrEmptyOrThrow(Resources.InsertSlide_LayoutNameNeeded);
            presentation.ValidateNotNullOrThrow(Resources.CopyPasteSlide_SourceIsInvalid);
            insertPosition.ValidatePositiveIntegerOrThrow(Resources.InsertSlide_PositionGreaterThanZero);

            insertPosition = InsertSlide.ComputeSlideInsertionIndex(presentation, addAs, insertPosition);
            
            InsertSlide.InsertSlideInternal(presentation, slideMaster, layout, insertPosition);

            return insertPosition;
        }
        
        /// <summary>
        /// Checks the slide number and placeholder, then pastes into that placeholder without any
        /// geometry or new shape name.
        /// </summary>
        public static void PasteItemIntoSlide(this IPresentation presentation, int slideNumber, string contentPlaceholder)
        {
            slideNumber.ValidatePositiveIntegerOrThrow(Resources.ReplaceShapeWithDataTable_SlideIndexGreaterThanZero);
            contentPlaceholder.ValidateNotNullOrEmptyOrThrow(String.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_ShapeNameDisplayName));
            
            PasteIntoSlide.PasteInternal(presentation, slideNumber, contentPlaceholder);
        }
        
        /// <summary>
        /// The geometry values are nullable and go through CheckSizeAndPosition before
        /// PasteInternal, so their check comes before the paste. newShapeName is forwarded without
        /// a check of its own.
        /// </summary>
        public static void PasteItemIntoSlide(this IPresentation presentation, int slideNumber,
                                              string contentPlaceholder, float? left, float? top, float? width, float? height,
                                              string newShapeName)
        {
            slideNumber.ValidatePositiveIntegerOrThrow(Resources.ReplaceShapeWithDataTable_SlideIndexGreaterThanZero);
            contentPlaceholder.ValidateNotNullOrEmptyOrThrow(String.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_ShapeNameDisplayName));

            PasteIntoSlide.CheckSizeAndPosition(left, top, width, height);

            PasteIntoSlide.PasteInternal(presentation, slideNumber, contentPlaceholder, left, top, width, height, newShapeName);
        }
        
        /// <summary>
        /// filePath is resolved to an absolute path first, and only that resolved path is used
        /// afterwards, by both CheckParams and the save. CheckParams runs before SaveAsInternal, so
        /// the presentation, path, format and replace flag are checked before saving starts. When
        /// not given, the format is Automatic and replaceExisting is true.
        /// </summary>
        public static void SavePresentationAs(this IPresentation presentation, string filePath,
                                              PresentationSaveAsType presentationSaveAsType = PresentationSaveAsType.Automatic,
                                              bool replaceExisting = true)
        {
            string destinationFilePath = filePath.GetValidAbsolutePath(Resources.EmptyOrNullFilePathException, Resources.InvalidFilePathException,
                Resources.InvalidCharactersInPath_Exception, string.Empty);

            SavePresentationFileAs.CheckParams(presentation, destinationFilePath, presentationSaveAsType, replaceExisting);
            SavePresentationFileAs.SaveAsInternal(presentation, destinationFilePath, presentationSaveAsType, replaceExisting);
        }
        
        /// <summary>
        /// The path is resolved with a PDF-specific empty-path message and a folder-missing
        /// message, instead of the generic messages SavePresentationAs uses. replaceExisting only
        /// reaches CheckDestination, because SaveAsPdfInternal receives just the presentation and
        /// path. Any handling of an existing file based on that flag therefore happens in that
        /// check. The presentation itself is not checked here.
        /// </summary>
        public static void SavePresentationAsPDF(this IPresentation presentation, string pathToDestinationPDF, bool replaceExisting = true)
        {
            string destinationPathAbs = pathToDestinationPDF.GetValidAbsolutePath(Resources.SavePresentationAsPdf_PdfPathCannotBeEmpty,
                Resources.FolderDoesNotExist, Resources.InvalidCharactersInPath_Exception, string.Empty);
            
            SavePresentationAsPdf.CheckDestination(destinationPathAbs, replaceExisting);
            
            SavePresentationAsPdf.SaveAsPdfInternal(presentation, destinationPathAbs);
        }
        
        /// <summary>
        /// The file path is resolved with the same arguments as the other file and media inputs
        /// here: the invalid-path message twice and a final true. The save paths instead pass
        /// string.Empty and no flag. Only the slide number and path are checked before
        /// InsertFileInternal.
        /// </summary>
        public static void AddFileToSlide(this IPresentation presentation, int slideNumber, string fileToAdd)
        {
            
            slideNumber.ValidatePositiveIntegerOrThrow(Resources.InsertTextInPresentation_SlideIndexGreaterThanZero);
            string path = fileToAdd.GetValidAbsolutePath(Resources.EmptyOrNullFilePathException, Resources.InvalidFilePathException, 
                Resources.InvalidCharactersInPath_Exception, Resources.InvalidFilePathException, true);

            InsertFile.InsertFileInternal(presentation, slideNumber, path);
        }
        
        /// <summary>
        /// Here the path is resolved before the placeholder and icon label are checked, so a bad
        /// path is reported ahead of a missing placeholder. The resolved path, not fileToAdd, is
        /// what gets passed on.
        /// </summary>
        public static void AddFileToSlide(this IPresentation presentation, int slideNumber, string contentPlaceholder, 
                                          string fileToAdd, string iconLabel)
        {
            slideNumber.ValidatePositiveIntegerOrThrow(Resources.InsertTextInPresentation_SlideIndexGreaterThanZero);
            string path = fileToAdd.GetValidAbsolutePath(Resources.EmptyOrNullFilePathException, Resources.InvalidFilePathException, 
                Resources.InvalidCharactersInPath_Exception, Resources.InvalidFilePathException, true);
            contentPlaceholder.ValidateNotNullOrEmptyOrThrow(String.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_ShapeNameDisplayName));
            iconLabel.ValidateNotNullOrEmptyOrThrow(String.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.Insertfile_IconLabelDisplayName));
            
            InsertFile.InsertFileInternal(presentation, slideNumber, contentPlaceholder, path, iconLabel);
        }
        
        /// <summary>
        /// Uses the same order of checks as the overload above, and also requires newShapeName to
        /// be non-empty before InsertFileInternal receives all five values.
        /// </summary>
        public static void AddFileToSlide(this IPresentation presentation, int slideNumber, string contentPlaceholder,
                                          string fileToAdd, string iconLabel, string newShapeName)
        {
            slideNumber.ValidatePositiveIntegerOrThrow(Resources.InsertTextInPresentation_SlideIndexGreaterThanZero);
            string path = fileToAdd.GetValidAbsolutePath(Resources.EmptyOrNullFilePathException, Resources.InvalidFilePathException, 
                Resources.InvalidCharactersInPath_Exception, Resources.InvalidFilePathException, true);
            contentPlaceholder.ValidateNotNullOrEmptyOrThrow(String.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_ShapeNameDisplayName));
            iconLabel.ValidateNotNullOrEmptyOrThrow(String.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.Insertfile_IconLabelDisplayName));
            newShapeName.ValidateNotNullOrEmptyOrThrow(String.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.InsertFile_NewShapeNameDisplayName));

            InsertFile.InsertFileInternal(presentation, slideNumber, contentPlaceholder, path, iconLabel, newShapeName);
        }
        
        /// <summary>
        /// Unlike AddFileToSlide, the placeholder is checked before the path is resolved, so when
        /// both are invalid the placeholder message comes first.
        /// </summary>
        public static void AddImageOrVideoToSlide(this IPresentation presentation, int slideNumber, string contentPlaceholder, 
                                                  string imageOrVideoPath)
        {
            
            slideNumber.ValidatePositiveIntegerOrThrow(Resources.InsertTextInPresentation_SlideIndexGreaterThanZero);
            contentPlaceholder.ValidateNotNullOrEmptyOrThrow(String.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_ShapeNameDisplayName));
            string path = imageOrVideoPath.GetValidAbsolutePath(Resources.EmptyOrNullFilePathException, Resources.InvalidFilePathException, 
                Resources.InvalidCharactersInPath_Exception, Resources.InvalidFilePathException, true);
            
            ReplaceShapeWithMedia.InsertMediaInternal(presentation, slideNumber, contentPlaceholder, path);
        }
        
        /// <summary>
        /// CheckSizeAndPosition on ReplaceShapeWithMedia runs after the path is resolved and before
        /// insertion. newShapeName is passed on without a check of its own, unlike in the
        /// IPresentationDocumentHandle overload of this method.
        /// </summary>
        public static void AddImageOrVideoToSlide(this IPresentation presentation, int slideNumber, string contentPlaceholder, 
                                                  string imageOrVideoPath, float? left, float? top, float? width, float? height, string newShapeName)
        {
            
            slideNumber.ValidatePositiveIntegerOrThrow(Resources.InsertTextInPresentation_SlideIndexGreaterThanZero);
            contentPlaceholder.ValidateNotNullOrEmptyOrThrow(String.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_ShapeNameDisplayName));
            string path = imageOrVideoPath.GetValidAbsolutePath(Resources.EmptyOrNullFilePathException, Resources.InvalidFilePathException, 
                Resources.InvalidCharactersInPath_Exception, Resources.InvalidFilePathException, true);
            
            ReplaceShapeWithMedia.CheckSizeAndPosition(left, top, width, height);

            ReplaceShapeWithMedia.InsertMediaInternal(presentation, slideNumber, contentPlaceholder, path, left, top, width, height, newShapeName);
        }
        
        /// <summary>
        /// Only findWhat must be non-empty; replaceWith is passed as given. CheckParams then
        /// examines findWhat together with wholeWordsOnly before ReplaceTextInternal runs, and the
        /// method returns whatever integer that call yields. matchCase and wholeWordsOnly default
        /// to false, and replaceAll defaults to true.
        /// </summary>
        public static int ReplaceTextInPresentation(this IPresentation presentation, string findWhat, string replaceWith, bool matchCase = false, bool wholeWordsOnly = false,
                                        bool replaceAll = true)
        {
            findWhat.ValidateNotNullOrEmptyOrThrow(String.Format(Resources.ArgumentShouldNotBeNullMessage,
                Resources.FindAndReplaceTextInPresentation_SearchForDisplayName));
            FindAndReplaceTextInPresentation.CheckParams(findWhat, wholeWordsOnly);

            return FindAndReplaceTextInPresentation.ReplaceTextInternal(presentation, findWhat, replaceWith, matchCase, wholeWordsOnly, replaceAll);
        }
        
        /// <summary>
        /// Fills in excludeSourceHeaders false, start row 0 and start column 1 for
        /// AddToDataTableInternal, with behaivour defaulting to OverwriteCell. The overload below
        /// uses the same row and column values.
        /// </summary>
        public static void AddDataTableToSlide(this IPresentation presentation, int slideNumber, string contentPlaceholder,
                                               DataTable tableToAdd, TableAppendMode behaivour = TableAppendMode.OverwriteCell)
        {
            slideNumber.ValidatePositiveIntegerOrThrow(Resources.InsertTextInPresentation_SlideIndexGreaterThanZero);
            contentPlaceholder.ValidateNotNullOrEmptyOrThrow(String.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_ShapeNameDisplayName));
            tableToAdd.ValidateNotNullOrThrow(String.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_TableToInsertDisplayName));

            ReplaceShapeWithDataTable.AddToDataTableInternal(presentation, slideNumber, contentPlaceholder, tableToAdd, behaivour, false, 0, 1);
        }
        
        /// <summary>
        /// Because behaivour has no default in this overload, a call that passes only the first
        /// four arguments matches only the one above, and the compiler resolves the
        /// call without ambiguity.
        /// </summary>
        public static void AddDataTableToSlide(this IPresentation presentation, int slideNumber, string contentPlaceholder,
                                               DataTable tableToAdd, TableAppendMode behaivour, bool excludeSourceHeaders = false)
        {
            slideNumber.ValidatePositiveIntegerOrThrow(Resources.InsertTextInPresentation_SlideIndexGreaterThanZero);
            contentPlaceholder.ValidateNotNullOrEmptyOrThrow(String.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_ShapeNameDisplayName));
            tableToAdd.ValidateNotNullOrThrow(String.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_TableToInsertDisplayName));

            ReplaceShapeWithDataTable.AddToDataTableInternal(presentation, slideNumber, contentPlaceholder, tableToAdd, behaivour, excludeSourceHeaders, 0, 1);
        }


        /// <summary>
        /// Takes excludeSourceHeaders before behaivour, the reverse of the overload above, but
        /// forwards them in AddToDataTableInternal's order with behaivour first.
        /// overwriteStartingInRow and overwriteStartingInColumn pass through without any range
        /// check here.
        /// </summary>
        public static void AddDataTableToSlide(this IPresentation presentation, int slideNumber, string contentPlaceholder,
                                               DataTable tableToAdd, bool excludeSourceHeaders, TableAppendMode behaivour, 
                                               int overwriteStartingInRow, int overwriteStartingInColumn)
        {
            slideNumber.ValidatePositiveIntegerOrThrow(Resources.InsertTextInPresentation_SlideIndexGreaterThanZero);
            contentPlaceholder.ValidateNotNullOrEmptyOrThrow(String.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_ShapeNameDisplayName));
            tableToAdd.ValidateNotNullOrThrow(String.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_TableToInsertDisplayName));

            ReplaceShapeWithDataTable.AddToDataTableInternal(presentation, slideNumber, contentPlaceholder,
                tableToAdd, behaivour, excludeSourceHeaders, overwriteStartingInRow, overwriteStartingInColumn);
        }
        
        /// <summary>
        /// clearExistingText defaults to true here but to false in the IPresentationDocumentHandle
        /// overload, so the two calls behave differently when it is left out. textToAdd is not
        /// checked and goes to InsertTextInternal as given.
        /// </summary>
        public static void AddTextToSlide(this IPresentation presentation, int slideNumber, string contentPlaceholder,
                                          string textToAdd, bool clearExistingText = true)
        {
            
            slideNumber.ValidatePositiveIntegerOrThrow(Resources.InsertTextInPresentation_SlideIndexGreaterThanZero);
            contentPlaceholder.ValidateNotNullOrEmptyOrThrow(String.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_ShapeNameDisplayName));

            InsertTextInPresentation.InsertTextInternal(presentation, slideNumber, contentPlaceholder, textToAdd, clearExistingText);
        }
        
        /// <summary>
        /// No argument is checked. The presentation, macro name and argument list all go straight
        /// to RunMacroInternal, and its result is returned unchanged as object.
        /// </summary>
        public static object RunPresentationMacro(this IPresentation presentation, string macroName, IList<Object> macroArguments)
        {
             return RunMacro.RunMacroInternal(presentation, macroName, macroArguments);
        }
        
        /// <summary>
        /// Only the slide number and shape name are validated; modifications is forwarded without a
        /// null or empty check. The Activities. prefix is needed again because this method shares
        /// the class's name.
        /// </summary>
        public static void FormatSlideContent(this IPresentation presentation, int slideNumber, string contentToModify, List<IFormatSlideModicationModel> modifications)
        {
            slideNumber.ValidatePositiveIntegerOrThrow(Resources.InsertTextInPresentation_SlideIndexGreaterThanZero);
            contentToModify.ValidateNotNullOrEmptyOrThrow(String.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_ShapeNameDisplayName));

            Activities.FormatSlideContent.FormatSlideContentInternal(presentation, slideNumber, contentToModify, modifications);
        }
        
        #region Sensitivity Labels
        
        /// <summary>
        /// Forwards to AddOrUpdateSensitivityLabelInternal with no checks on the presentation or
        /// label. The Activities. prefix stops the name from resolving to this method.
        /// </summary>
        public static void AddSensitivityLabel(this IPresentation presentation, IPptLabelObject label)
        {
            Activities.AddSensitivityLabel.AddOrUpdateSensitivityLabelInternal(presentation, label);
        }
        
         /// <summary>
         /// Returns the label from GetSensitivityLabelInternal unchanged, without any checks.
         /// </summary>
         public static IPptLabelObject GetSensitivityLabel(this IPresentation presentation)
        {
            return Activities.GetSensitivityLabel.GetSensitivityLabelInternal(presentation);
        }
        #endregion
    }
}
