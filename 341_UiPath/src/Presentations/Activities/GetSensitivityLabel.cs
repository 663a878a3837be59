/*
 * Reads the sensitivity label of an open presentation and returns it as an output. ExecuteAsync
 * resolves the presentation on the calling thread, then fetches the label on a background task
 * through GetSensitivityLabelInternal, which delegates to
 * PresentationApplication.GetSensitivityLabel. The result is stored in a captured local and
 * written to SensitivityLabel in the completion callback.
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
    /// <summary>
    /// Extracts the sensitivity label information from a presentation.
    /// </summary>
    public class GetSensitivityLabel : AsyncTaskCodeActivity
    {
        /// <summary>
        /// Gets or sets an existing presentation handle.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Presentations_Activities.Input))]
        [LocalizedDisplayName(nameof(UiPath_Presentations_Activities.GetSensitivityLabel_PresentationDisplayName))]
        [LocalizedDescription(nameof(UiPath_Presentations_Activities.GetSensitivityLabel_PresentationDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = "IsAutoFillTarget")]
        public InArgument<IPresentationQuickHandle> Presentation { get; set; }

        /// <summary>
        /// The sensitivity label which can be saved as a variable to be used in other activities.
        /// </summary>
        [LocalizedCategory(nameof(UiPath_Presentations_Activities.Output))]
        [LocalizedDisplayName(nameof(UiPath_Presentations_Activities.GetSensitivityLabel_SensitivityLabelDisplayName))]
        [LocalizedDescription(nameof(UiPath_Presentations_Activities.GetSensitivityLabel_SensitivityLabelDescription))]
        [MetadataInfo(Key = "RealType", Value = "SlideType")]
        public OutArgument<IPptLabelObject> SensitivityLabel { get; set; }

        public GetSensitivityLabel() : this(new ConstraintsService())
        {
        }

        /// <summary>
        /// Adds the scope constraint from the service; the public constructor supplies a default
        /// ConstraintsService.
        /// </summary>
        internal GetSensitivityLabel(IConstraintsService constraintsService)
        {
            Constraints.Add(constraintsService.GetPresentationScopeConstraint());
        }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(
            AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // Resolved before Task.Run, so the background task works only with the internal
            // presentation and never with the activity context.
            var presentation = Presentation.Get(context).AsInternal().GetPresentation();

            // Starts as null and is assigned by the background task. If the task is cancelled
            // before it runs, the await throws and no callback is returned, so the output is never
            // set.
            IPptLabelObject label = null;

            await Task.Run(() =>
            {
                label = GetSensitivityLabelInternal(presentation);
            }, cancellationToken);

            return resumeContext =>
            {
                // Whatever the lookup returned, including null, is written to the output.
                ActivityArgumentHelper.SetArgumentResult(SensitivityLabel, resumeContext, label);
            };
        }

        /// <summary>
        /// The label is obtained through the static PresentationApplication rather than through the
        /// presentation's slide operations.
        /// </summary>
        internal static IPptLabelObject GetSensitivityLabelInternal(IPresentation presentation) =>
            PresentationApplication.GetSensitivityLabel(presentation);
    }
}
