using System.Activities;
using System.ComponentModel;

namespace UiPath.Testing.Activities.Mocks
{
    /// <summary>
    /// Stands in a mock workflow for the activity whose IdRef is MockedActivityIdRef: running it runs Mock
    /// in that activity's place.
    /// </summary>
    public class MockActivity : NativeActivity
    {
        [Browsable(false)]
        public string MockedActivityIdRef { get; set; }

        [Browsable(false)]
        public Activity Mock { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            if (Mock != null)
                metadata.AddChild(Mock);
        }

        protected override void Execute(NativeActivityContext context)
        {
            if (Mock != null)
                context.ScheduleActivity(Mock);
        }
    }
}
