/*
 * Child activities for the format-slide parent. Each one turns its own input into a modification
 * model and appends it to the parent's descriptor; none of them opens the file. The abstract base
 * binds them to PptDocumentFormatSlideContent and supplies the message shown when a child is
 * placed outside that parent. The parent later applies the collected models in the order they were
 * added.
 */
using System.Activities;
using System.ComponentModel;

using UiPath.Presentations.Activities.Properties;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.ConnectionService;
using UiPath.Shared.Activities.ConnectionService.Contracts;

namespace UiPath.Presentations.Activities
{
    [Browsable(false)]
    public abstract class PptDocumentFormatSlideContentModification : BaseChildActivityWithDescriptor<PptDocumentFormatSlideContent, PptDocumentFormatSlideContentDescriptor>
    {
        /// <summary>
        /// Message used by the base class when this child is not inside its parent scope.
        /// </summary>
        protected override string ActivityInScopeValidationMessage { get { return UiPath_Presentations_Activities.ValidationMessage; } }
        
    }

    public class ShapeZOrderSlideContentModification : PptDocumentFormatSlideContentModification
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("ZIndexModification_ActionDisplayName")]
        [LocalizedDescription("ZIndexModification_ActionDescription")]
        [RequiredArgument]
        public ZOrderChangeType Action { get; set; }

        /// <summary>
        /// Action is a plain property rather than an InArgument, so it is fixed at design time and
        /// copied into the model.
        /// </summary>
        protected override void ExecuteDoWork(ActivityContext context, PptDocumentFormatSlideContentDescriptor descriptor)
        {
            descriptor.Modifications.Add(new ShapeZOrderModificationModel(Action));
        }

        /// <summary>
        /// Empty, like ValidateArguments in the other two children.
        /// </summary>
        protected override void ValidateArguments(ActivityContext context) { }
    }

    public class ShapeFontSizeSlideContentModification : PptDocumentFormatSlideContentModification
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("FormatSlideContent_FontSizeDisplayName")]
        [LocalizedDescription("FormatSlideContent_FontSizeDescription")]
        [RequiredArgument]
        public InArgument<int> FontSize { get; set; }

        protected override void ExecuteDoWork(ActivityContext context, PptDocumentFormatSlideContentDescriptor descriptor)
        {
            // No range check is made here, so 0 or a negative size is scaled by 100 and passed on
            // as is.
            var fontSize = FontSize.Get(context);
            descriptor.Modifications.Add(new ShapeFontSizeModificationModel(fontSize));
        }

        protected override void ValidateArguments(ActivityContext context) { }
    }

    public class ShapeChangeNameSlideContentModification : PptDocumentFormatSlideContentModification
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("FormatSlideContent_NewShapeNameDisplayName")]
        [LocalizedDescription("FormatSlideContent_NewShapeNameDescription")]
        [RequiredArgument]
        public InArgument<string> NewShapeName { get; set; }

        protected override void ExecuteDoWork(ActivityContext context, PptDocumentFormatSlideContentDescriptor descriptor)
        {
            // A null or empty new name throws with the ShapeNameError message when this child
            // executes.
            var newShapeName = NewShapeName.GetNotNullOrEmptyOrThrow(context, UiPath_Presentations_Activities.FormatSlideContent_ShapeNameError);
            descriptor.Modifications.Add(new ShapeChangeNameModel(newShapeName));
        }

        protected override void ValidateArguments(ActivityContext context) { }
    }
}
