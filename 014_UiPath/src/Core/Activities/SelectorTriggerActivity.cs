using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Base class for the various Application Event Trigger activities.
    /// </summary>
    public abstract class SelectorTriggerActivity : TriggerActivity, IDesignInfo
    {
        /// <summary>
        /// Required. Selector identifying the UI element (application, Web page, etc.) to spy on.
        /// </summary>
        [Category("Input")]
        [RequiredArgument]
        public InArgument<string> Selector
        {
            get { return _selector; }
            // Clearing the selector also clears the screenshot, so it never outlives the target it
            // showed.
            set
            {
                _selector = value;
                if (value == null)
                {
                    InformativeScreenshot = null;
                }
            }
        }

        /// <summary>
        /// Hidden from the property grid and null by default.
        /// </summary>
        [Browsable(false)]
        [DefaultValue(null)]
        public string InformativeScreenshot { get; set; }

        /// <summary>
        /// See enum description.
        /// </summary>
        [Category("Input")]
        public EventType EventType { get; set; }

        /// <summary>
        /// True to prevent the captured event from going through.
        /// </summary>
        [Category("Options")]
        [DefaultValue(false)]
        public bool BlockEvent { get; set; }

        /// <summary>
        /// See enum description.
        /// </summary>
        [Category("Options")]
        public KeyModifiers KeyModifiers { get; set; }

        /// <summary>
        /// Set by each subclass in StartSelectorMonitor and released by StopMonitor.
        /// </summary>
        protected Monitor Monitor;
        private InArgument<string> _selector;

        protected abstract void StartSelectorMonitor(NativeActivityContext context, Selector selector);

        /// <inheritdoc />
        protected override void StartMonitor(NativeActivityContext context)
        {
            Selector selector = new Selector(Selector.Get(context));

            // Highlighting happens only when the host supplies a dictionary extension with
            // HighlightElements set to true.
            Dictionary<string, object> extensions = context.GetExtension<Dictionary<string, object>>();
            if ((extensions != null) && (extensions.ContainsKey("HighlightElements")))
            {
                if (((bool)extensions["HighlightElements"]) == true)
                {
                    // Highlight failures are ignored, so they never prevent monitoring from
                    // starting.
                    try
                    {
                        using (var target = GetTarget(selector))
                        {
                            target.Highlight();
                        }
                    }
                    catch
                    {
                    }
                }
            }
            // Monitoring starts after the highlight attempt, whatever its outcome.
            StartSelectorMonitor(context, selector);
        }

        /// <summary>
        /// Data describing the event.
        /// </summary>
        /// <param name="selector">Data describing the target of the event.</param>
        /// <returns></returns>
        protected virtual UiElement GetTarget(Selector selector)
        {
            return new UiElement(selector);
        }

        /// <inheritdoc />
        protected override void StopMonitor(ActivityContext context)
        {
            if (Monitor != null)
            {
                // stop monitoring
                Monitor.StopMonitoring();
                Monitor.Dispose();
                // Cleared so a second stop does nothing.
                Monitor = null;
            }
        }

        /// <inheritdoc />
        protected void SelectorMonitor_EventTrigger(EventInfo pEventInfo)
        {
            // Only mouse-down events are forwarded synchronously with replay set from BlockEvent.
            // For other event types, Forward and ReplayEvent keep the values the monitor gave
            // them.
            if (EventType == EventType.Mouse_Down)
            {
                pEventInfo.Forward = EventMode.Synchronous;
                pEventInfo.ReplayEvent = !BlockEvent;
            }

            // The event's target node is passed as the trigger result, together with the full
            // event info.
            Event_Trigger(pEventInfo.TargetNode, pEventInfo);
        }
    }
}
