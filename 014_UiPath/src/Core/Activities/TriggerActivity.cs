/*
 * Base for UI event triggers that must be the direct child of MonitorEvents. Execute reads the
 * parent's bookmark from the "MonitorBookmark" execution property, starts the subclass's
 * monitoring, then keeps the activity idle on its own bookmark. Event_Trigger resumes the parent's
 * bookmark with the event arguments. Cancel and Abort stop monitoring.
 */
using System.Activities;
using System.Activities.Persistence;
using System.Windows;

using UiPath.Core.Activities.Utilities;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Abstract base class for events that will used in a MonitorEvents scope. The purpose of this activity is to
    /// consume UI Events and resume the MonitorEvents parent scope activity
    /// </summary>
    public abstract class TriggerActivity : NativeActivity
    {
        private const string validationErrorMessage = "Activity can only be placed in the trigger section of Monitor Events activity";

        /// <summary>
        /// Both fields are set in Execute and read by Event_Trigger.
        /// </summary>
        private BookmarkResumptionHelper _bookmarkResumptionHelper;

        private Bookmark _runtimeBookmark;

        /// <summary>
        /// Required so Execute may create a bookmark and leave the workflow idle.
        /// </summary>
        protected override bool CanInduceIdle
        {
            get
            {
                return true;
            }
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // A BookmarkResumptionHelper is created automatically when the host supplies none.
            metadata.RequireExtension<BookmarkResumptionHelper>();
            metadata.AddDefaultExtensionProvider<BookmarkResumptionHelper>(() => new BookmarkResumptionHelper());
            base.CacheMetadata(metadata);
        }

        public TriggerActivity()
        {
            // Validation rejects any placement other than directly under MonitorEvents.
            Constraints.Add(CheckParentConstraint.GetCheckDirectParentConstraint<TriggerActivity, MonitorEvents>(null));
        }

        protected abstract void StartMonitor(NativeActivityContext context);

        protected abstract void StopMonitor(ActivityContext context);

        protected override void Execute(NativeActivityContext context)
        {
            _runtimeBookmark = context.Properties.Find("MonitorBookmark") as Bookmark;
            // Without the parent's bookmark, no monitoring starts and the activity completes at
            // once.
            if (_runtimeBookmark == null)
            {
                return;
            }

            _bookmarkResumptionHelper = context.GetExtension<BookmarkResumptionHelper>();

            StartMonitor(context);

            // A bookmark with no callback keeps the activity running until it is canceled or
            // aborted.
            context.CreateBookmark();
        }

        protected override void Cancel(NativeActivityContext context)
        {
            StopMonitor(context);
            base.Cancel(context);
        }

        protected override void Abort(NativeActivityAbortContext context)
        {
            StopMonitor(context);
            base.Abort(context);
        }

        protected virtual void Event_Trigger(object sender, object args)
        {
            if (_runtimeBookmark != null)
            {
                // Resumes the parent's bookmark with the event arguments as its value, which can
                // happen repeatedly while monitoring runs.
                _bookmarkResumptionHelper.BeginResumeBookmark(_runtimeBookmark, args);
            }
        }
    }
}
