using System;
using System.Activities;
using System.Activities.Validation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Presentations.Activities.Constraints;
using UiPath.Presentations.Activities.Properties;
using UiPath.Shared.Activities;
using Resources = UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities;

namespace UiPath.Presentations.Activities
{
    /// <summary>
    /// Replace a shape from slide with an image / video.
    /// </summary>
    public class ReplaceShapeWithMedia : AsyncTaskCodeActivity
    {
        #region Properties

        /// <summary>
        /// Gets or sets the target presentation.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.ReplaceShapeWithMedia_PresentationDisplayName))]
        [LocalizedDescription(nameof(Resources.ReplaceShapeWithMedia_PresentationDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = MetadataKeys.IsAutoFillTarget)]
        public InArgument<IPresentationQuickHandle> Presentation { get; set; }

        /// <summary>
        /// Gets or sets the slide index to search the shape at.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.ReplaceShapeWithMedia_SlideIndexDisplayName))]
        [LocalizedDescription(nameof(Resources.ReplaceShapeWithMedia_SlideIndexDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = MetadataKeys.RealType, Value = MetadataValues.SlideType)]
        public InArgument<int> SlideIndex { get; set; }

        /// <summary>
        /// Gets or sets the name of the shape from slide, to cast into.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.ReplaceShapeWithMedia_ShapeNameDisplayName))]
        [LocalizedDescription(nameof(Resources.ReplaceShapeWithMedia_ShapeNameDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = MetadataKeys.RealType, Value = MetadataValues.MediaSupportingShape)]
        [MetadataInfo(Key = MetadataKeys.DependsOn, Value = nameof(SlideIndex), Type = MetadataValues.SlideType)]
        public InArgument<string> ShapeName { get; set; }

        /// <summary>
        /// Gets or sets the path to an image / video to insert.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.ReplaceShapeWithMedia_MediaDisplayName))]
        [LocalizedDescription(nameof(Resources.ReplaceShapeWithMedia_MediaDescription))]
        [RequiredArgument]
        public InArgument<string> Media { get; set; }

        /// <summary>
        /// Gets or sets the name of the new inserted shape.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Options))]
        [LocalizedDisplayName(nameof(Resources.ReplaceShapeWithMedia_NewShapeNameDisplayName))]
        [LocalizedDescription(nameof(Resources.ReplaceShapeWithMedia_NewShapeNameDescription))]
        public InArgument<string> NewShapeName { get; set; }

        /// <summary>
        /// Gets or sets the shape left position. This property can only be set along with top, height and width.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Options))]
        [LocalizedDisplayName(nameof(Resources.ReplaceShapeWithMedia_LeftDisplayName))]
        [LocalizedDescription(nameof(Resources.ReplaceShapeWithMedia_LeftDescription))]
        public InArgument<float?> Left { get; set; }

        /// <summary>
        /// Gets or sets the shape top position. This property can only be set along with left, height and width.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Options))]
        [LocalizedDisplayName(nameof(Resources.ReplaceShapeWithMedia_TopDisplayName))]
        [LocalizedDescription(nameof(Resources.ReplaceShapeWithMedia_TopDescription))]
        public InArgument<float?> Top { get; set; }

        /// <summary>
        /// Gets or sets the shape width. This property can only be set along with left, top and height.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Options))]
        [LocalizedDisplayName(nameof(Resources.ReplaceShapeWithMedia_WidthDisplayName))]
        [LocalizedDescription(nameof(Resources.ReplaceShapeWithMedia_WidthDescription))]
        public InArgument<float?> Width { get; set; }

        /// <summary>
        /// Gets or sets the shape height. This property can only be set along with left, top and width.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Options))]
        [LocalizedDisplayName(nameof(Resources.ReplaceShapeWithMedia_HeightDisplayName))]
        [LocalizedDescription(nameof(Resources.ReplaceShapeWithMedia_HeightDescription))]
        public InArgument<float?> Height { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// The default contructor of the class
        /// </summary>
        public ReplaceShapeWithMedia()
            : this(new ConstraintsService())
        {
        }

        /// <summary>
        /// The constraint from GetPresentationScopeConstraint is attached at construction, so it is
        /// checked during workflow validation.
        /// </summary>
        internal ReplaceShapeWithMedia(IConstraintsService constraintsService)
        {
            // constraints
            Constraints.Add(constraintsService.GetPresentationScopeConstraint());
        }
        #endregion

        #region Protected Methods
        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // Unlike ReplaceShapeWithDataTable, the presentation and shape name are read with a
            // plain Get, with no null check at this point.
            var presentation = Presentation.Get(context).AsInternal().GetPresentation();
            // The slide index must be positive. The error message reused here is the one from
            // InsertTextInPresentation.
            var slideIndex = SlideIndex.GetPositiveIntegerOrThrow(context, Resources.InsertTextInPresentation_SlideIndexGreaterThanZero);
            var shapeName = ShapeName.Get(context);
            // The media path is resolved to an absolute path. Each failure case gets its own
            // resource message, with InvalidFilePathException used for two of them. The trailing
            // true is passed to GetValidAbsolutePath.
            var mediaPath = Media.GetValidAbsolutePath(context, Resources.EmptyOrNullFilePathException, Resources.InvalidFilePathException, Resources.InvalidCharactersInPath_Exception, Resources.InvalidFilePathException, true);
            var left = Left.Get(context);
            var top = Top.Get(context);
            var width = Width.Get(context);
            var height = Height.Get(context);
            var newShapeName = NewShapeName.Get(context);

            // Size and position are checked before the background task starts, so bad values throw
            // before any change is made to the slide.
            CheckSizeAndPosition(left, top, width, height);

            // The media insertion runs on a thread-pool thread. The token only prevents the task
            // from starting; it does not stop an insertion already running.
            await Task.Run(() =>
            {
                InsertMediaInternal(presentation, slideIndex, shapeName, mediaPath, left, top, width, height, newShapeName);
            }, cancellationToken);

            return _ => { };
        }

        /// <summary>
        /// Each value is checked on its own. A null value is never rejected, because comparing a
        /// lifted null float? always gives false. For example, left = null with width = 30 throws
        /// only for width.
        /// </summary>
        internal static void CheckSizeAndPosition(float? left, float? top, float? width, float? height)
        {
            // Left and top must be zero or more. For example, -0.5 throws, while 0 is accepted.
            if (left < 0)
            {
                throw new ArgumentException(string.Format(Resources.ReplaceShapeWithMedia_ItemPositionOutOfBounds, Resources.ReplaceShapeWithMedia_LeftDisplayName));
            }

            if (top < 0)
            {
                throw new ArgumentException(string.Format(Resources.ReplaceShapeWithMedia_ItemPositionOutOfBounds, Resources.ReplaceShapeWithMedia_TopDisplayName));
            }

            // Width and height must be at least 50. For example, 49.9 throws, while 50 is
            // accepted.
            if (width < 50)
            {
                throw new ArgumentException(string.Format(Resources.ReplaceShapeWithMedia_ItemDimensionOutOfBounds, Resources.ReplaceShapeWithMedia_WidthDisplayName));
            }

            if (height < 50)
            {
                throw new ArgumentException(string.Format(Resources.ReplaceShapeWithMedia_ItemDimensionOutOfBounds, Resources.ReplaceShapeWithMedia_HeightDisplayName));
            }
        }

        /// <summary>
        /// All placement values and the new shape name are optional, and null values are passed on
        /// to InsertMedia as they are.
        /// </summary>
        internal static void InsertMediaInternal(IPresentation presentation, int slideIndex, string shapeName, string mediaPath, float? left = default, float? top = default, float? width = default, float? height = default, string newShapeName = default)
        {
            presentation.SlideOperations.InsertMedia(slideIndex, shapeName, mediaPath, left, top, width, height, newShapeName);
        }

        #endregion
    }
}
