/*
 * Wraps the check-event simulator that SimulatorFinder returns for one element, looked up once in
 * the constructor. Every member gives a neutral answer when no simulator was found. Post_Expand
 * queues Check to run later on the same thread and discards its result.
 */
using System.Linq;
using WpfHook.EventSimulator.Internals;
using WpfHook.Search.Element;
using WpfHook.EventSimulator.Internals.Wpf;
using System.Windows.Automation;
using WpfHook.Analysis;

namespace WpfHook.EventSimulator
{
    class CheckSimulator
    {

        Simulator _simulator;
        public CheckSimulator(Element e)
        {
            _simulator = SimulatorFinder.Find(e, SimulatorFinder.EventType.Check, null, SimulatorType.Any);
        }

        public bool CanSimulate { get { return _simulator != null; } }

        public bool Check(ToggleState state)
        {

            if (_simulator == null)
                return false;
            return _simulator.DoCheck(state);
        }

        public void Post_Expand(ToggleState state)
        {
            OnMessage.PostDispatchWork_OnTheSameThread(()=> { Check(state); });
        }

        /// <summary>
        /// Returns Indeterminate both when there is no simulator and when the control really
        /// reports that state.
        /// </summary>
        public ToggleState CheckedState
        {
            get
            {
                if (_simulator == null)
                    return ToggleState.Indeterminate;
                return _simulator.DoGetCheckedState();
            }
        }
    }
}
