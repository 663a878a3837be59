/*
 * Flags for simulator kinds; Any equals Ordinary | UsingAutoPeer, so it matches both bits.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls.Primitives;

using WpfHook.Search.Element;

namespace WpfHook.EventSimulator.Internals {
	[Flags]
	public enum SimulatorType {
		Ordinary = 1,
		UsingAutoPeer = 2,
		Any = 3,
	}
}
