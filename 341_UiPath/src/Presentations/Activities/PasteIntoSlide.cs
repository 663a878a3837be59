/*
 * Workflow activity that pastes into a slide, targeting a named shape, with optional position,
 * size and name for the pasted shape. ExecuteAsync requires a non-null presentation, a positive
 * slide index and a non-empty shape name. It checks the optional geometry with
 * CheckSizeAndPosition before running PasteInternal on a thread-pool task. The four geometry
 * arguments are nullable: null means not given, and it reaches SlideOperations.Paste as null.
 * There is no output, so the returned callback does nothing.
 */
using System;
using System.Activities;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Presentations.Activities.Constraints;
using UiPath.Shared.Activities;
using Resources = UiPath.Presentations.Activities.Properties.UiPath_Presentations_Activities;

namespace UiPath.Presentations.Activities
{
    public class PasteIntoSlide : AsyncTaskCodeActivity
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.PasteIntoSlide_PresentationDisplayName))]
        [LocalizedDescription(nameof(Resources.PasteIntoSlide_PresentationDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = "IsAutoFillTarget")]
        public InArgument<IPresentationQuickHandle> Presentation { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.PasteIntoSlide_SlideIndexDisplayName))]
        [LocalizedDescription(nameof(Resources.PasteIntoSlide_SlideIndexDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = "RealType", Value = "SlideType")]
        public InArgument<int> SlideIndex { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.PasteIntoSlide_ShapeNameDisplayName))]
        [LocalizedDescription(nameof(Resources.PasteIntoSlide_ShapeNameDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = "RealType", Value = "TextSupportingShape")]
        [MetadataInfo(Key = "DependsOn", Value = "SlideIndex", Type = "SlideType")]
        public InArgument<string> ShapeName { get; set; }

        /// <summary>
        /// Left, Top, Width and Height are nullable floats. A null value skips its bound check and
        /// is passed on as null.
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.PasteIntoSlide_LeftDisplayName))]
        [LocalizedDescription(nameof(Resources.PasteIntoSlide_LeftDescription))]
        public InArgument<float?> Left { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.PasteIntoSlide_TopDisplayName))]
        [LocalizedDescription(nameof(Resources.PasteIntoSlide_TopDescription))]
        public InArgument<float?> Top { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.PasteIntoSlide_WidthDisplayName))]
        [LocalizedDescription(nameof(Resources.PasteIntoSlide_WidthDescription))]
        public InArgument<float?> Width { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.PasteIntoSlide_HeightDisplayName))]
        [LocalizedDescription(nameof(Resources.PasteIntoSlide_HeightDescription))]
        public InArgument<float?> Height { get; set; }

        /// <summary>
        /// Optional and not checked; null is passed on as is.
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.PasteIntoSlide_NewShapeDisplayName))]
        [LocalizedDescription(nameof(Resources.PasteIntoSlide_NewShapeDescription))]
        public InArgument<string> NewShapeName { get; set; }

        public PasteIntoSlide() : this(new ConstraintsService())
        {
        }

        /// <summary>
        /// The public constructor passes a new ConstraintsService here, and this overload lets
        /// another service be supplied. Either way the presentation-scope constraint is added.
        /// </summary>
        internal PasteIntoSlide(IConstraintsService constraintsService) : base()
        {
            Constraints.Add(constraintsService.GetPresentationScopeConstraint());
        }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // A null handle is rejected with a formatted message before the handle is converted.
            var presentation = Presentation.GetNotNullOrThrow(context, string.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_PresentationDisplayName)).AsInternal().GetPresentation();
            // Zero or a negative index throws before anything else is read.
            var slideIndex = SlideIndex.GetPositiveIntegerOrThrow(context, Resources.ReplaceShapeWithDataTable_SlideIndexGreaterThanZero);
            var shapeName = ShapeName.GetNotNullOrEmptyOrThrow(context, string.Format(Resources.ArgumentShouldNotBeNullMessage, Resources.ReplaceShapeWithDataTable_ShapeNameDisplayName));
            var newShapeName = NewShapeName.Get(context);

            var left = Left.Get(context);
            var top = Top.Get(context);
            var width = Width.Get(context);
            var height = Height.Get(context);
            // Runs before Task.Run, so bad geometry fails without touching the presentation.
            CheckSizeAndPosition(left, top, width, height);

            await Task.Run(() => PasteInternal(presentation, slideIndex, shapeName, left, top, width, height, newShapeName), cancellationToken);
            return (_) => { };
        }

        /// <summary>
        /// Comparisons on a null float? are false, so a null value never throws. The checks run in
        /// the order Left, Top, Width, Height, and the first failure is the one reported. Example:
        /// left -1 throws the Left position message. Width 49.5 throws the Width dimension message.
        /// Width 50 and left 0 both pass.
        /// </summary>
        internal static void CheckSizeAndPosition(float? left, float? top, float? width, float? height)
        {
            if (left < 0)
            {
                throw new ArgumentException(string.Format(Resources.PasteIntoSlide_ItemPositionOutOfBounds, Resources.PasteIntoSlide_LeftDisplayName));
            }

            if (top < 0)
            {
                throw new ArgumentException(string.Format(Resources.PasteIntoSlide_ItemPositionOutOfBounds, Resources.PasteIntoSlide_TopDisplayName));
            }

            if (width < 50)
            {
                throw new ArgumentException(string.Format(Resources.PasteIntoSlide_ItemDimensionOutOfBounds, Resources.PasteIntoSlide_WidthDisplayName));
            }

            if (height < 50)
            {
                throw new ArgumentException(string.Format(Resources.PasteIntoSlide_ItemDimensionOutOfBounds, Resources.PasteIntoSlide_HeightDisplayName));
            }
        }

        /// <summary>
        /// Geometry and name default to null so callers can omit them. They are forwarded by name
        /// to Paste.
        /// </summary>
        internal static void PasteInternal(IPresentation presentation, int slideIndex, string shapeName, float? left = default, float? top = default, float? width = default, float? height = default, string newShapeName = null)
        {
            presentation.SlideOperations.Paste(slideIndex, shapeName, left: left, top: top, width: width, height: height, newShapeName: newShapeName);
        }
    }
}
