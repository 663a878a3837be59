/*
 * Workflow activity that writes text into a named shape on a given slide of an open presentation.
 * ExecuteAsync reads the arguments on the workflow thread, requiring a positive slide index. It
 * then hands them to InsertTextInternal on a thread-pool task, which forwards them with the
 * ClearExistingText flag to the presentation's slide operations. There is no output, so the
 * returned callback does nothing.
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
    public class InsertTextInPresentation : AsyncTaskCodeActivity
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.InsertText_PresentationDisplayName))]
        [LocalizedDescription(nameof(Resources.InsertText_PresentationDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = "IsAutoFillTarget")]
        public InArgument<IPresentationQuickHandle> Presentation { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.InsertText_SlideIndexDisplayName))]
        [LocalizedDescription(nameof(Resources.InsertText_SlideIndexDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = "RealType", Value = "SlideType")]
        public InArgument<int> SlideIndex { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.InsertText_ShapeNameDisplayName))]
        [LocalizedDescription(nameof(Resources.InsertText_ShapeNameDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = "RealType", Value = "TextSupportingShape")]
        [MetadataInfo(Key = "DependsOn", Value = "SlideIndex", Type = "SlideType")]
        public InArgument<string> ShapeName { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.InsertText_TextDisplayName))]
        [LocalizedDescription(nameof(Resources.InsertText_TextDescription))]
        [RequiredArgument]
        public InArgument<string> Text { get; set; }

        /// <summary>
        /// A plain bool rather than an argument, so it is fixed at design time and passed straight
        /// to InsertText.
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName(nameof(Resources.Activity_AddTextToSlide_Property_ClearExistingText_Name))]
        [LocalizedDescription(nameof(Resources.Activity_AddTextToSlide_Property_ClearExistingText_Description))]
        public bool ClearExistingText { get; set; }

        public InsertTextInPresentation() : this(new ConstraintsService())
        {
        }

        /// <summary>
        /// The public constructor passes a new ConstraintsService here, and this overload lets
        /// another service be supplied. Either way the presentation-scope constraint is added.
        /// </summary>
        internal InsertTextInPresentation(IConstraintsService constraintsService) : base()
        {
            Constraints.Add(constraintsService.GetPresentationScopeConstraint());
        }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var presentation = Presentation.Get(context).AsInternal().GetPresentation();
            // Zero or a negative index throws with the resource message before any work is
            // scheduled.
            var slideIndex = SlideIndex.GetPositiveIntegerOrThrow(context, Resources.InsertTextInPresentation_SlideIndexGreaterThanZero);
            // Shape name and text are read as given, with no empty check here, unlike the slide
            // index. The variable layoutName holds the shape name.
            var layoutName = context.GetValue(ShapeName);
            var text = context.GetValue(Text);
            // The token only stops the task if cancellation comes before it starts; a running
            // InsertText call is not interrupted.
            await Task.Run(() => InsertTextInternal(presentation, slideIndex, layoutName, text, ClearExistingText), cancellationToken);
            return (_) => { };
        }

        /// <summary>
        /// Static and free of activity state, so it can be called directly with any IPresentation.
        /// </summary>
        internal static void InsertTextInternal(IPresentation presentation, int slideIndex, string layoutName, string text, bool clearExistingText)
        {
            presentation.SlideOperations.InsertText(slideIndex, layoutName, text, clearExistingText);
        }
    }
}
