/*
 * Exposes the event captured by an enclosing monitor as a typed result. The input argument is
 * bound to the VB expression args, and a constraint built by CheckParentConstraint ties the
 * activity to MonitorEvents.
 */
using Microsoft.VisualBasic.Activities;
using System.Activities;
using System.ComponentModel;
using UiPath.Core.Activities.Utilities;

namespace UiPath.Core.Activities
{
    public class GetEventInfo<T> : CodeActivity<T>
    {
        #region Public Properties

        /// <summary>
        /// Event Info
        /// </summary>
        [Browsable(false)]
        public InArgument<object> InterceptedEvent { get; set; }

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public GetEventInfo()
        {
            Constraints.Add(CheckParentConstraint.GetCheckParentConstraint<GetEventInfo<T>, MonitorEvents>());

            InterceptedEvent = new InArgument<object>();
            InterceptedEvent.Expression = new VisualBasicValue<object>("args");
        }

        protected override T Execute(CodeActivityContext context)
        {
            try
            {
                // If args cannot be cast to T, or evaluating it fails in any way, the result is
                // default(T) instead of an error.
                return (T)InterceptedEvent.Get(context);
            }
            catch
            {
                return default(T);
            }
        }
    }
}
