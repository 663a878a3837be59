/*
 * Wraps the expand-event simulator that SimulatorFinder returns for one element, chosen once in
 * the constructor. Each member returns false or does nothing when no simulator was found.
 * Post_Expand queues Expand to run later on the same thread and discards its result.
 */
using System.Linq;
using WpfHook.EventSimulator.Internals;
using WpfHook.Search.Element;
using System.Windows;
using WpfHook.Analysis;

namespace WpfHook.EventSimulator
{
    class ExpandSimulator
    {
        Simulator _simulator;
        public ExpandSimulator(Element e)
        {
            _simulator = SimulatorFinder.Find(e, SimulatorFinder.EventType.Expand, null, SimulatorType.Any);
        }

        public bool CanSimulate { get { return _simulator != null; } }

        public bool Expand(bool expand)
        {

            if (_simulator == null)
                return false;
            return _simulator.DoExpand(expand);
        }

        public void Post_Expand(bool expand)
        {
            OnMessage.PostDispatchWork_OnTheSameThread(()=> { Expand(expand); });
        }

        /// <summary>
        /// Reads false both when there is no simulator and when the element is collapsed.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                if (_simulator == null)
                    return false;
                return _simulator.DoGetIsExpanded();
            }
        }
    }
}
