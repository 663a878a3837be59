using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;

namespace UiPath.Studio.Plugin.Workflow.Extensions
{
    /// <summary>
    /// Pasting into the body of an activity that holds one (its sequence in Body, Handler or
    /// Implementation) instead of next to the activity.
    /// </summary>
    public static class ModelItemBodyExtensions
    {
        /// <summary>
        /// True for an activity that is no sequence itself and holds a sequence as its body.
        /// </summary>
        public static bool HasBody(this ModelItem activity)
        {
            var body = activity.GetInnerSequence();
            return body != null && body != activity;
        }

        /// <summary>
        /// Selects the activity's body and pastes the clipboard's activities there; false (and
        /// nothing done) when there is no body or nothing to paste.
        /// </summary>
        public static bool DoPasteInActivityBody(this ModelItem activity)
        {
            if (!activity.HasBody())
            {
                return false;
            }

            var context = activity.GetEditingContext();
            Selection.SelectOnly(context, activity.GetInnerSequence());
            if (!CutCopyPasteHelper.CanPaste(context))
            {
                return false;
            }

            CutCopyPasteHelper.DoPaste(context);
            return true;
        }
    }
}
