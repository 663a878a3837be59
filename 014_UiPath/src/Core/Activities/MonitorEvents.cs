using System.Activities;
using System.Collections.ObjectModel;
using System.ComponentModel;
using UiPath.Core.Activities.Utilities;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Runs its triggers and, each time one of them fires, runs the handler with the event as
    /// "args" (an <see cref="EventInfo"/> for the UI triggers); the triggers find this scope's
    /// bookmark under "MonitorBookmark". Without RepeatForever the first handled event ends the
    /// scope.
    /// </summary>
    public class MonitorEvents : NativeActivity
    {
        public const string BookmarkPropertyName = "MonitorBookmark";

        [Browsable(false)]
        public Collection<Activity> Triggers { get; } = new Collection<Activity>();

        [Browsable(false)]
        public ActivityAction<object> Handler { get; set; }

        [Category("Options")]
        public bool RepeatForever { get; set; } = true;

        readonly Variable<Bookmark> _bookmark = new Variable<Bookmark>();

        protected override bool CanInduceIdle { get { return true; } }

        public MonitorEvents()
        {
            Handler = new ActivityAction<object> { Argument = new DelegateInArgument<object>("args") };
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            metadata.RequireExtension<BookmarkResumptionHelper>();
            metadata.AddDefaultExtensionProvider(() => new BookmarkResumptionHelper());
            metadata.AddImplementationVariable(_bookmark);
            foreach (var trigger in Triggers)
            {
                metadata.AddChild(trigger);
            }
            metadata.AddDelegate(Handler);
        }

        protected override void Execute(NativeActivityContext context)
        {
            var bookmark = context.CreateBookmark(OnEvent, BookmarkOptions.MultipleResume);
            _bookmark.Set(context, bookmark);
            context.Properties.Add(BookmarkPropertyName, bookmark);
            foreach (var trigger in Triggers)
            {
                context.ScheduleActivity(trigger);
            }
        }

        void OnEvent(NativeActivityContext context, Bookmark bookmark, object value)
        {
            if (Handler != null && Handler.Handler != null)
            {
                context.ScheduleAction(Handler, value, OnHandlerComplete);
            }
            else
            {
                OnHandlerComplete(context, null);
            }
        }

        void OnHandlerComplete(NativeActivityContext context, ActivityInstance completedInstance)
        {
            if (!RepeatForever)
            {
                context.RemoveBookmark(_bookmark.Get(context));
                context.CancelChildren();
            }
        }

        protected override void Cancel(NativeActivityContext context)
        {
            context.RemoveAllBookmarks();
            context.CancelChildren();
        }
    }
}
