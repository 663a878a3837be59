using System.Activities;
using System.Collections;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Runs the body once for each item of Values, in order. Derived activities fill Values in
    /// SetValues, from their own arguments.
    /// </summary>
    public class ForEach<T> : NativeActivity
    {
        protected Variable<IEnumerator> valueEnumerator;

        [Browsable(false)]
        public ActivityAction<T> Body { get; set; }

        public InArgument<IEnumerable> Values { get; set; }

        public ForEach()
        {
            this.valueEnumerator = new Variable<IEnumerator>();
            this.Values = new InArgument<IEnumerable>();
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            var valuesArgument = new RuntimeArgument("Values", typeof(IEnumerable), ArgumentDirection.In);
            metadata.Bind(this.Values, valuesArgument);
            metadata.AddArgument(valuesArgument);
            metadata.AddImplementationVariable(this.valueEnumerator);
            metadata.AddDelegate(this.Body);
        }

        /// <summary>Sets Values before the first item; this one leaves them as given.</summary>
        protected virtual void SetValues(NativeActivityContext context)
        {
        }

        protected override void Execute(NativeActivityContext context)
        {
            SetValues(context);
            IEnumerable values = this.Values.Get(context);
            if (values == null)
            {
                return;
            }
            IEnumerator enumerator = values.GetEnumerator();
            this.valueEnumerator.Set(context, enumerator);
            ScheduleNext(context, enumerator);
        }

        void OnBodyComplete(NativeActivityContext context, ActivityInstance completedInstance)
        {
            ScheduleNext(context, this.valueEnumerator.Get(context));
        }

        void ScheduleNext(NativeActivityContext context, IEnumerator enumerator)
        {
            if (!enumerator.MoveNext())
            {
                return;
            }
            if (this.Body == null || this.Body.Handler == null)
            {
                // With no body each item is only walked over.
                ScheduleNext(context, enumerator);
                return;
            }
            context.ScheduleAction(this.Body, (T)enumerator.Current, OnBodyComplete);
        }
    }
}
