using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Input;
using WpfHook.EventSimulator.Internals.ActiproSoftware;
using WpfHook.EventSimulator.Internals.AutoPeer;
using WpfHook.EventSimulator.Internals.Wpf;
using WpfHook.Search.Element;

namespace WpfHook.EventSimulator.Internals
{
    /// <summary>
    /// Finds the simulator for an event on an element among the simulator classes, the most
    /// specific first: those matched by exact type name, then by handled type, the most derived
    /// handled type first (so the automation-peer simulators, which handle any DependencyObject,
    /// come last).
    /// </summary>
    static class SimulatorFinder
    {
        public enum EventType
        {
            Click,
            Check,
            Expand,
            WriteText,
        }

        class Registration
        {
            public Simulator.CreatorFunc Creator;
            public Type[] HandlingTypes = new Type[0];
            public string[] StrictHandlingTypes = new string[0];
            public SimulatorType Kind;
        }

        static readonly Registration[] Registrations =
        {
            Register(typeof(_PasswordBox), SimulatorType.Ordinary),
            Register(typeof(_MenuItem), SimulatorType.Ordinary),
            Register(typeof(_ListBoxItem), SimulatorType.Ordinary),
            Register(typeof(_ComboBoxItem), SimulatorType.Ordinary),
            Register(typeof(_TabItem), SimulatorType.Ordinary),
            Register(typeof(SubPropertyEditor), SimulatorType.Ordinary),
            Register(typeof(SyntaxEditor), SimulatorType.Ordinary),
            Register(typeof(_AutomationPeer_Check), SimulatorType.UsingAutoPeer),
            Register(typeof(_AutomationPeer_Expand), SimulatorType.UsingAutoPeer),
        };

        static Registration Register(Type simulator, SimulatorType kind)
        {
            const BindingFlags statics = BindingFlags.Public | BindingFlags.Static;
            var r = new Registration
            {
                Creator = (Simulator.CreatorFunc)simulator.GetMethod("Creator", statics).Invoke(null, null),
                Kind = kind,
            };
            var handling = simulator.GetMethod("HandlingTypes", statics);
            if (handling != null)
                r.HandlingTypes = (Type[])handling.Invoke(null, null);
            var strict = simulator.GetMethod("StrictHandlingTypes", statics);
            if (strict != null)
                r.StrictHandlingTypes = (string[])strict.Invoke(null, null);
            return r;
        }

        static int Depth(Type t)
        {
            int d = 0;
            for (; t != null; t = t.BaseType)
                d++;
            return d;
        }

        /// <summary>
        /// How specific the registration is for the type: the depth of its most derived handled type
        /// that the element's type is, int.MaxValue for an exact name match, -1 for no match.
        /// </summary>
        static int Specificity(Registration r, Type elemType)
        {
            if (r.StrictHandlingTypes.Contains(elemType.FullName))
                return int.MaxValue;
            var handled = r.HandlingTypes.Where(t => t.IsAssignableFrom(elemType)).ToList();
            return handled.Count == 0 ? -1 : handled.Max(Depth);
        }

        /// <param name="modifiers">The modifier keys of a click (none when null); unused otherwise.</param>
        public static Simulator Find(Element e, EventType eventType, ModifierKeys? modifiers, SimulatorType type)
        {
            if (e == null || e.Elem == null)
                return null;
            var elemType = e.Elem.GetType();
            var candidates = Registrations
                .Where(r => (r.Kind & type) != 0)
                .Select(r => new { r, specificity = Specificity(r, elemType) })
                .Where(c => 0 <= c.specificity)
                .OrderByDescending(c => c.specificity)
                .Select(c => c.r);
            foreach (var r in candidates)
            {
                var sim = r.Creator(e);
                if (sim == null)
                    continue;
                bool? has;
                switch (eventType)
                {
                    case EventType.Click: has = sim.HasClick(modifiers ?? ModifierKeys.None); break;
                    case EventType.Check: has = sim.HasCheck(); break;
                    case EventType.Expand: has = sim.HasExpand(); break;
                    default: has = sim.HasWriteText(); break;
                }
                if (has == true)
                    return sim;
                if (has == false)
                    return null;
            }
            return null;
        }
    }
}
