using System;
using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Runs its body, then its condition; while the body fails or the condition is false the body runs again after
    /// the retry interval, at most NumberOfRetries more times; then the last error (or a condition error) is thrown.
    /// </summary>
    public class RetryScope : NativeActivity
    {
        readonly Variable<int> _retries = new Variable<int>("retries");
        readonly Variable<TimeSpan> _interval = new Variable<TimeSpan>("interval");
        readonly Delay _delay;

        public RetryScope()
        {
            _delay = new Delay { Duration = new InArgument<TimeSpan>(_interval) };
        }

        [Browsable(false)]
        public Activity ActivityBody { get; set; }

        [Browsable(false)]
        public Activity<bool> Condition { get; set; }

        [Category("Options")]
        public InArgument<int> NumberOfRetries { get; set; } = new InArgument<int>(3);

        [Category("Options")]
        public InArgument<TimeSpan> RetryInterval { get; set; } = new InArgument<TimeSpan>(TimeSpan.FromSeconds(5));

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            metadata.AddChild(ActivityBody);
            metadata.AddChild(Condition);
            metadata.AddImplementationVariable(_retries);
            metadata.AddImplementationVariable(_interval);
            metadata.AddImplementationChild(_delay);
            var retries = new RuntimeArgument("NumberOfRetries", typeof(int), ArgumentDirection.In);
            metadata.Bind(NumberOfRetries, retries);
            metadata.AddArgument(retries);
            var interval = new RuntimeArgument("RetryInterval", typeof(TimeSpan), ArgumentDirection.In);
            metadata.Bind(RetryInterval, interval);
            metadata.AddArgument(interval);
        }

        protected override void Execute(NativeActivityContext context)
        {
            _retries.Set(context, NumberOfRetries.Get(context));
            _interval.Set(context, RetryInterval.Get(context));
            StartAttempt(context);
        }

        void StartAttempt(NativeActivityContext context, ActivityInstance completedInstance = null)
        {
            if (ActivityBody != null)
            {
                context.ScheduleActivity(ActivityBody, OnBodyCompleted, OnBodyFaulted);
            }
            else
            {
                OnBodyCompleted(context, null);
            }
        }

        void OnBodyCompleted(NativeActivityContext context, ActivityInstance completedInstance)
        {
            if (Condition != null)
            {
                context.ScheduleActivity(Condition, OnConditionCompleted, OnBodyFaulted);
            }
        }

        void OnConditionCompleted(NativeActivityContext context, ActivityInstance completedInstance, bool result)
        {
            if (result)
            {
                return;
            }
            if (!TryRetry(context))
            {
                throw new InvalidOperationException("The retry condition was still not met after " + NumberOfRetries.Get(context) + " retries.");
            }
        }

        void OnBodyFaulted(NativeActivityFaultContext faultContext, Exception propagatedException, ActivityInstance propagatedFrom)
        {
            // The last failure propagates once no retry is left.
            if (TryRetry(faultContext))
            {
                faultContext.HandleFault();
            }
        }

        bool TryRetry(NativeActivityContext context)
        {
            var left = _retries.Get(context);
            if (left <= 0)
            {
                return false;
            }
            _retries.Set(context, left - 1);
            context.ScheduleActivity(_delay, StartAttempt);
            return true;
        }
    }
}
