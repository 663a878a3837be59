/*
 * Applies a sensitivity label to an open presentation as a workflow activity. The run step
 * resolves the presentation handle and builds a fresh label object from the SensitivityLabel input
 * and the optional Justification. It then hands both to
 * PresentationApplication.UpdateSensitivityLabel with the Update operation on a thread-pool task.
 * The completion callback returned afterwards sets nothing.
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
    public class AddSensitivityLabel : AsyncTaskCodeActivity
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.AddSensitivityLabel_PresentationDisplayName))]
        [LocalizedDescription(nameof(Resources.AddSensitivityLabel_PresentationDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = "IsAutoFillTarget")]
        public InArgument<IPresentationQuickHandle> Presentation { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.AddSensitivityLabel_SensitivityLabelDisplayName))]
        [LocalizedDescription(nameof(Resources.AddSensitivityLabel_SensitivityLabelDescription))]
        [RequiredArgument]
        [MetadataInfo(Key = "RealType", Value = "SlideType")]
        public InArgument<object> SensitivityLabel { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName(nameof(Resources.Activitity_AddSensitivityLabelX_JustificationDisplayName))]
        [LocalizedDescription(nameof(Resources.Activitity_AddSensitivityLabelX_JustificationDescription))]
        public InArgument<string> Justification { get; set; }

        public AddSensitivityLabel() : this(new ConstraintsService())
        {
        }
        internal AddSensitivityLabel(IConstraintsService constraintsService)
        {
            // Adds the presentation-scope constraint obtained from the injected service; the
            // public constructor supplies a new ConstraintsService, while this internal one lets
            // another service be passed in.
            Constraints.Add(constraintsService.GetPresentationScopeConstraint());
        }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var presentation = Presentation.Get(context).AsInternal().GetPresentation();
            var sensitivityLabel = GetSensitivityLabel();

            // The cancellation token only reaches Task.Run, so it can stop the work from being
            // scheduled but is not handed to the label update itself.
            await Task.Run(() => AddOrUpdateSensitivityLabelInternal(presentation, sensitivityLabel), cancellationToken);

            return _ =>
            {
                // Nothing to do here
            };

            // Accepts either a label object or a plain label id string; any other value, including
            // null, leaves the result null, and that null is what gets passed to the update.
            IPptLabelObject GetSensitivityLabel()
            {
                IPptLabelObject result = null;
                var sensitivityLabel = SensitivityLabel.Get(context);

                if (sensitivityLabel is IPptLabelObject pptLabelObject)
                {
                    // Copies into a new PptLabelObject so that overriding the justification below
                    // never changes the object supplied by the workflow.
                    result = new PptLabelObject
                    {
                        LabelId = pptLabelObject.LabelId,
                        Justification = pptLabelObject.Justification
                    };
                }
                else if (sensitivityLabel is string sensitivityLabelId)
                {
                    result = new PptLabelObject
                    {
                        LabelId = sensitivityLabelId
                    };
                }

                // A non-empty Justification argument replaces any justification carried by the
                // label object; for example, a label object with justification "a" and an empty
                // Justification argument keeps "a".
                if (result != null)
                {
                    var justification = Justification.Get(context);
                    if (justification != null && !string.IsNullOrEmpty(justification))
                    {
                        result.Justification = justification;
                    }
                }

                return result;
            }
        }

        internal static void AddOrUpdateSensitivityLabelInternal(IPresentation presentation, IPptLabelObject labelObject)
        {
            PresentationApplication.UpdateSensitivityLabel(presentation, PptLabelOperation.Update, labelObject, true);
        }
    }
}
