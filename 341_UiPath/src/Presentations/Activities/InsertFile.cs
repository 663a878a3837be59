/*
 * Inserts a file, given by its path, into a slide of an open presentation. It can optionally
 * target a named shape, give the file an icon label and name the new shape. ExecuteAsync validates
 * the slide index and file path, reads the optional strings as they are, and runs the insertion on
 * a background task through InsertFileInternal, which forwards everything to the slide operations.
 * The activity produces no output.
 */
using System;
using System.Activities;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Presentations.Activities.Constraints;
using UiPath.Presentations.Activities.Properties;
using UiPath.Shared.Activities;

namespace UiPath.Presentations.Activities
{
    public class InsertFile : AsyncTaskCodeActivity
    {
        /// <summary>
        /// Gets or sets an existing presentation handle.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Presentations_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_Presentations_Activities.InsertFile_PresentationDisplayName))]
        [LocalizedDescription(nameof(UiPath_Presentations_Activities.InsertFile_PresentationDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = "IsAutoFillTarget")]
        public InArgument<IPresentationQuickHandle> Presentation { get; set; }

        /// <summary>
        /// Gets or sets the index of the slide that will contain the desired text.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Presentations_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_Presentations_Activities.InsertFile_SlideIndexDisplayName))]
        [LocalizedDescription(nameof(UiPath_Presentations_Activities.InsertFile_SlideIndexDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = "RealType", Value = "SlideType")]
        public InArgument<int> SlideIndex { get; set; }

        /// <summary>
        /// Gets or sets the name of the shape that contains the name of the text.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Presentations_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_Presentations_Activities.InsertFile_ShapeNameDisplayName))]
        [LocalizedDescription(nameof(UiPath_Presentations_Activities.InsertFile_ShapeNameDescription))]
        [MetadataInfo(Key = "RealType", Value = "AnyShapeObject")]
        [MetadataInfo(Key = "DependsOn", Value = nameof(SlideIndex), Type = "SlideType")]
        public InArgument<string> ShapeName { get; set; }

        /// <summary>
        /// Gets or sets the file path of the file that will be inserted into the slide.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Presentations_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_Presentations_Activities.InsertFile_FilePathDisplayName))]
        [LocalizedDescription(nameof(UiPath_Presentations_Activities.InsertFile_FilePathDescription))]
        [RequiredArgument]
        public InArgument<string> FilePath { get; set; }

        /// <summary>
        /// Gets or sets the optional icon label that will be shown for the inserted file.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Presentations_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_Presentations_Activities.Insertfile_IconLabelDisplayName))]
        [LocalizedDescription(nameof(UiPath_Presentations_Activities.InsertFile_IconLabelDescription))]
        public InArgument<string> IconLabel { get; set; }

        /// <summary>
        /// Gets or sets the optional new shape name for the inserted file.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Presentations_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_Presentations_Activities.InsertFile_NewShapeNameDisplayName))]
        [LocalizedDescription(nameof(UiPath_Presentations_Activities.InsertFile_NewShapeNameDescription))]
        public InArgument<string> NewShapeName { get; set; }

        public InsertFile() : this(new ConstraintsService())
        {
        }

        /// <summary>
        /// Adds the scope constraint from the service; the public constructor supplies a default
        /// ConstraintsService.
        /// </summary>
        internal InsertFile(IConstraintsService constraintsService)
        {
            Constraints.Add(constraintsService.GetPresentationScopeConstraint());
        }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(
            AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // If the Presentation argument object itself is null, the ?. short-circuits the whole
            // chain and presentation becomes null.
            var presentation = Presentation?.Get(context).AsInternal().GetPresentation();
            // A zero or negative index throws with the resource message before the file path is
            // examined.
            var slideIndex = ActivityArgumentHelper.GetPositiveIntegerOrThrow(
                SlideIndex,
                context,
                UiPath_Presentations_Activities.InsertTextInPresentation_SlideIndexGreaterThanZero);
            // ShapeName is optional and not validated. Null or empty is passed through unchanged.
            var shapeName = ShapeName.Get(context);
            // Distinct resource messages are used for a null or empty path and for invalid
            // characters; the same invalid-path message covers both remaining cases. The path
            // returned here, not the raw argument, is what gets inserted.
            var filePath = ActivityArgumentHelper.GetValidAbsolutePath(
                FilePath,
                context,
                UiPath_Presentations_Activities.EmptyOrNullFilePathException,
                UiPath_Presentations_Activities.InvalidFilePathException,
                UiPath_Presentations_Activities.InvalidCharactersInPath_Exception,
                UiPath_Presentations_Activities.InvalidFilePathException,
                true);
            // The icon label and the new shape name are optional. Null values pass through,
            // matching the null defaults of InsertFileInternal.
            var iconLabel = IconLabel.Get(context);
            var newShapeName = NewShapeName.Get(context);

            await Task.Run(() =>
            {
                // The cancellation token only prevents the insertion if the task has not started
                // yet.
                InsertFileInternal(presentation, slideIndex, filePath, shapeName, iconLabel, newShapeName);
            }, cancellationToken);

            // Nothing is returned to the workflow, so the completion callback is empty.
            return _ => { };
        }

        /// <summary>
        /// The parameter order differs from SlideOperations.InsertFile: this method takes the file
        /// path before the shape name, and the call swaps them back. Callers can pass just the
        /// index and path, and the optional strings default to null.
        /// </summary>
        internal static void InsertFileInternal(IPresentation presentation, int slideIndex, string filePath,
            string shapeName = null, string iconLabel = null, string newShapeName = null) =>
            presentation.SlideOperations.InsertFile(slideIndex, shapeName, filePath, iconLabel, newShapeName);
    }
}
