using System;
using System.Windows;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Behaviors
{
    /// <summary>
    /// This class is needed due to compatibility issues between the old .NET runtime and the framework used
    /// on the version of design host ActiproProvider. See https://community.actiprosoftware.com/topic/6760-an-unhandled-xxx-was-thrown-in-the-background-thread/ for more details.
    /// This garbage collect is forced after the validation ends due to a silent exception arising from the compatibility issue, so we can catch it.
    /// </summary>
    public sealed class ForceGarbageCollectionAfterValidationBehavior
    {
        /// <summary>
        /// The handler is static, so attaching twice subscribes twice, and each Detach removes one
        /// subscription.
        /// </summary>
        public static void Attach(IDesignerEventsSubscriber designerEventsSubscriber)
        {
            designerEventsSubscriber.ValidationCompleted += OnValidationCompleted;
        }

        public static void Detach(IDesignerEventsSubscriber designerEventsSubscriber)
        {
            designerEventsSubscriber.ValidationCompleted -= OnValidationCompleted;
        }

        private static void OnValidationCompleted(object sender, EventArgs e)
        {
            // Runs a full blocking collection each time validation completes, so the background
            // exception surfaces at that point.
            GC.Collect();
        }

    }
}
