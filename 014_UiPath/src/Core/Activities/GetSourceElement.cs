using System.Activities;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Extracts information about objects spied by an Application Event Trigger. The information can
    /// then be used as input by another activity.
    /// </summary>
    public class GetSourceElement : CodeActivity
    {
        public GetSourceElement()
        {
            // Validation constraint tied to MonitorEvents as the parent type.
            Constraints.Add(Utilities.CheckParentConstraint.GetCheckParentConstraint<GetSourceElement, MonitorEvents>());
            InterceptedEvent = new InArgument<object>();
            // Defaults to the VB expression args, so it reads whatever variable named args is in
            // scope.
            InterceptedEvent.Expression = new Microsoft.VisualBasic.Activities.VisualBasicValue<object>("args");
        }

        /// <summary>
        /// Input. Mandatory. Event information for an event raised by a child block.
        /// </summary>
        [Browsable(false)]
        public InArgument<object> InterceptedEvent { get; set; }

        /// <summary>
        /// Output. The UI element information for the event.
        /// </summary>
        [Category("Output")]
        public OutArgument<UiElement> UiElement { get; set; }

        /// <inheritdoc />
        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            metadata.AddArgument(new RuntimeArgument("InterceptedEvent", typeof(object), ArgumentDirection.In));
            base.CacheMetadata(metadata);
        }

        /// <inheritdoc />
        protected override void Execute(CodeActivityContext context)
        {
            try
            {
                // A null value or one that is not an EventInfo leaves UiElement unset. Any
                // exception is swallowed with the same result.
                var e = InterceptedEvent.Get(context) as EventInfo;
                if (e != null)
                {
                    UiElement.Set(context, e.TargetNode);
                }
            }
            catch {}
        }
    }
}
