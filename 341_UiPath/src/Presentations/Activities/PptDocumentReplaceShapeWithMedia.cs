/*
 * Replaces a named shape on one slide of a presentation file with a media file and saves the
 * result, optionally renaming the new shape and setting its position and size. ExecuteAsync
 * validates the file path, slide index and media path, reads the optional values, and checks them
 * with CheckSizeAndPosition before any file is opened. A thread-pool task then opens the document
 * and runs OpenXmlReplaceShapeWithMediaInternal. That method looks up the slide, has it do the
 * replacement and saves; the returned callback sets no outputs.
 */
using System;
using System.Activities;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Shared.Activities;
using Resources = UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities;

namespace UiPath.Presentations.Activities
{
    [System.ComponentModel.ToolboxItemFilter("Development")]
    public class PptDocumentReplaceShapeWithMedia : AsyncTaskCodeActivity
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.PptDocumentReplaceShapeWithMedia_PresentationDisplayName))]
        [LocalizedDescription(nameof(Resources.PptDocumentReplaceShapeWithMedia_PresentationDescription))]
        [RequiredArgument]
        public InArgument<string> FilePath { get; set; }

        [LocalizedCategoryAttribute("Input")]
        [LocalizedDisplayName(nameof(Resources.PptDocumentReplaceShapeWithMedia_SlideIndexDisplayName))]
        [LocalizedDescription(nameof(Resources.PptDocumentReplaceShapeWithMedia_SlideIndexDescription))]
        [RequiredArgument]
        public InArgument<int> SlideIndex { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.PptDocumentReplaceShapeWithMedia_ShapeNameDisplayName))]
        [LocalizedDescription(nameof(Resources.PptDocumentReplaceShapeWithMedia_ShapeNameDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = "RealType", Value = "MediaSupportingShape")]
        [MetadataInfo(Key = "DependsOn", Value = "SlideIndex", Type = "SlideType")]
        public InArgument<string> ShapeName { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.PptDocumentReplaceShapeWithMedia_MediaDisplayName))]
        [LocalizedDescription(nameof(Resources.PptDocumentReplaceShapeWithMedia_MediaDescription))]
        [RequiredArgument]
        public InArgument<string> Media { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.PptDocumentReplaceShapeWithMedia_NewShapeNameDisplayName))]
        [LocalizedDescription(nameof(Resources.PptDocumentReplaceShapeWithMedia_NewShapeNameDescription))]
        public InArgument<string> NewShapeName { get; set; }

        /// <summary>
        /// Left, Top, Width and Height are nullable, so each may be left unset and is then passed
        /// on to the slide as null.
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.PptDocumentReplaceShapeWithMedia_LeftDisplayName))]
        [LocalizedDescription(nameof(Resources.PptDocumentReplaceShapeWithMedia_LeftDescription))]
        public InArgument<float?> Left { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.PptDocumentReplaceShapeWithMedia_TopDisplayName))]
        [LocalizedDescription(nameof(Resources.PptDocumentReplaceShapeWithMedia_TopDescription))]
        public InArgument<float?> Top { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.PptDocumentReplaceShapeWithMedia_WidthDisplayName))]
        [LocalizedDescription(nameof(Resources.PptDocumentReplaceShapeWithMedia_WidthDescription))]
        public InArgument<float?> Width { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.PptDocumentReplaceShapeWithMedia_HeightDisplayName))]
        [LocalizedDescription(nameof(Resources.PptDocumentReplaceShapeWithMedia_HeightDescription))]
        public InArgument<float?> Height { get; set; }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var filePath = FilePath.GetNotNullOrThrow(context, string.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_PresentationDisplayName));
            var slideIndex = SlideIndex.GetPositiveIntegerOrThrow(context, Resources.InsertTextInPresentation_SlideIndexGreaterThanZero);
            // The shape name is read without a null or empty check, unlike the other required
            // inputs.
            var shapeName = context.GetValue(ShapeName);

            // The helper resolves and checks the media path, with separate messages for an empty
            // path, an invalid path and invalid characters, so a bad path fails before the
            // presentation is opened.
            var mediaPath = ActivityArgumentHelper.GetValidAbsolutePath(Media, context,
                    Resources.EmptyOrNullFilePathException, Resources.InvalidFilePathException,
                    Resources.InvalidCharactersInPath_Exception, Resources.InvalidFilePathException, true);

            var left = Left.Get(context);
            var top = Top.Get(context);
            var width = Width.Get(context);
            var height = Height.Get(context);
            // NewShapeName may be null, in which case null is passed through as the new name.
            var newShapeName = context.GetValue(NewShapeName);
            
            // Runs before the background task so out-of-range values throw without touching the
            // file.
            CheckSizeAndPosition(left, top, width, height);

            await Task.Run(() =>
            {
                // Each run opens the file afresh and disposes it when the lambda ends.
                using var presentation = new PptOpenXmlDocument(filePath);
                OpenXmlReplaceShapeWithMediaInternal(presentation, slideIndex, shapeName, mediaPath, left, top, width, height, newShapeName);
            }, cancellationToken);

            return _ =>
            {
                // Nothing to do here
            };
        }

        /// <summary>
        /// Comparisons with a null float? are false in C#, so unset values always pass. Left or Top
        /// below 0, and Width or Height below 50, throw ArgumentException naming the offending
        /// value; for example, width 49 throws, 50 passes, and left -0.5 throws.
        /// </summary>
        internal static void CheckSizeAndPosition(float? left, float? top, float? width, float? height)
        {
            if (left < 0)
                throw new ArgumentException(string.Format(Resources.ReplaceShapeWithMedia_ItemPositionOutOfBounds,
                    Resources.ReplaceShapeWithMedia_LeftDisplayName));

            if (top < 0)
                throw new ArgumentException(string.Format(Resources.ReplaceShapeWithMedia_ItemPositionOutOfBounds,
                    Resources.ReplaceShapeWithMedia_TopDisplayName));

            if (width < 50)
                throw new ArgumentException(string.Format(Resources.ReplaceShapeWithMedia_ItemDimensionOutOfBounds,
                    Resources.ReplaceShapeWithMedia_WidthDisplayName));

            if (height < 50)
                throw new ArgumentException(string.Format(Resources.ReplaceShapeWithMedia_ItemDimensionOutOfBounds,
                    Resources.ReplaceShapeWithMedia_HeightDisplayName));
        }

        internal static void OpenXmlReplaceShapeWithMediaInternal(IPptOpenXmlDocument presentation, int slideIndex, string shapeName,
            string mediaPath, float? left = null, float? top = null, float? width = null, float? height = null, string newShapeName = null)
        {
            // Guards direct callers only against negative indexes; the run path has already
            // required a positive one.
            if (slideIndex < 0)
                throw new ArgumentException(Resources.PptDocumentAddTextToSlide_SlideIndexError);

            var slide = presentation.GetSlideByPosition(slideIndex);
            slide.ReplaceShapeWithMedia(shapeName, mediaPath, left, top, width, height, newShapeName);

            // Saved before the caller's using declaration disposes the document; if the lookup or
            // the replacement throws, the save is skipped.
            presentation.SaveChages();
        }
    }
}
