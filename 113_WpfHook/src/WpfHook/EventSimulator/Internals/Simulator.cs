using System.Windows.Automation;
using System.Windows.Input;
using WpfHook.Search.Element;

namespace WpfHook.EventSimulator.Internals
{
    /// <summary>
    /// Simulates an event on one kind of control. Each Has* answers true (it can), false (the
    /// control can't: no other simulator is asked) or null (not this simulator's case). A simulator
    /// class offers a static Creator() and HandlingTypes() (or StrictHandlingTypes(), by full type
    /// name) to SimulatorFinder.
    /// </summary>
    abstract class Simulator
    {
        /// <summary>Makes the simulator for the element, or null when it does not apply.</summary>
        public delegate Simulator CreatorFunc(Element ctrl);

        public virtual bool? HasClick(ModifierKeys modifiers) { return null; }
        public virtual bool DoClick(ModifierKeys modifiers) { return false; }

        public virtual bool? HasCheck() { return null; }
        public virtual bool DoCheck(ToggleState state) { return false; }
        public virtual ToggleState DoGetCheckedState() { return ToggleState.Indeterminate; }

        public virtual bool? HasExpand() { return null; }
        public virtual bool DoExpand(bool expand) { return false; }
        public virtual bool DoGetIsExpanded() { return false; }

        public virtual bool? HasWriteText() { return null; }
        public virtual bool DoWriteText(string text, bool appendInsteadOfOverwrite) { return false; }
        public virtual string DoGetText() { return null; }
    }

    static class SimulatorExtensions
    {
        public static bool IsNone(this ModifierKeys modifiers)
        {
            return modifiers == ModifierKeys.None;
        }

        /// <summary>True stays true; false becomes null ("not my case").</summary>
        public static bool? False2Null(this bool value)
        {
            return value ? true : null;
        }
    }
}
