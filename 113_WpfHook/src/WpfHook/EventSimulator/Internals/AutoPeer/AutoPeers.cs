using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using WpfHook.Search.Element;

namespace WpfHook.EventSimulator.Internals.AutoPeer {
	// _Check and _Expand simulator works differently than the rest, it uses AutomationPeers.
	// AutomationPeers is an API of WPF for accessibility or test automation purposes.

	class _AutomationPeer_Check: Simulator {

		/// <summary>
		/// Obtained from the element's AutomationPeer; Creator yields null when the peer has no
		/// toggle provider.
		/// </summary>
		IToggleProvider toggleProvider;

		public static CreatorFunc Creator() {
			CreatorFunc func = delegate(Element ctrl) {
				_AutomationPeer_Check ret = null;
				AutomationPeer ap = AutoPeerUtils.CreateAutomationPeerFor(ctrl.Elem);
				if(ap != null) {
					IToggleProvider tp = AutoPeerUtils.Get_IToggleProvider(ap);
					if(tp != null) {
						ret = new _AutomationPeer_Check() { toggleProvider = tp };
					}
				}
				return ret;
			};
			return func;
		}

		/// <summary>
		/// DependencyObject covers every element; applicability is decided in Creator by whether a
		/// toggle provider exists.
		/// </summary>
		public static Type[] HandlingTypes() {
			return new Type[] { typeof(DependencyObject) };
		}

		public override bool? HasCheck() {
			return true;
		}
		public override bool DoCheck(ToggleState state) {
			// here we had to do our own loop because the IToggleProvider always changes states in the order: On -> Off -> Indeterminate -> On -> ...
			// because of this we have to check whether we "jumped" a state and thus cannot get to the desired state. In such case we indicate failure
			int changes = 0;
			ToggleState original = toggleProvider.ToggleState;
			// Three toggles are enough to pass through every state once in the On, Off,
			// Indeterminate cycle.
			const int MaxChanges = 3;
			while(toggleProvider.ToggleState != state) {
				if(changes == MaxChanges) {
					Logger.LogError(nameof(_AutomationPeer_Check) + ": Tried to cycle all toggle states but failed");
					return false;
				}
				++changes;
				toggleProvider.Toggle();
				// Coming back to the starting state means the desired state was skipped, so the
				// loop stops rather than cycling forever.
				if(original == toggleProvider.ToggleState) {
					Logger.LogError(string.Format(nameof(_AutomationPeer_Check)
						+ ": After toggle we encountered the original state {0}. Leave control in the original state. Check failed.", original));
					return false;
				}
			}
			return true;
		}
		public override ToggleState DoGetCheckedState() {
			return toggleProvider.ToggleState;
		}
	}

	class _AutomationPeer_Expand: Simulator {

		/// <summary>
		/// Obtained from the element's AutomationPeer; Creator yields null when the peer has no
		/// expand/collapse provider.
		/// </summary>
		IExpandCollapseProvider expandProvider;

		public static CreatorFunc Creator() {
			CreatorFunc func = delegate (Element ctrl) {
				_AutomationPeer_Expand ret = null;
				AutomationPeer ap = AutoPeerUtils.CreateAutomationPeerFor(ctrl.Elem);
				if(ap != null) {
					IExpandCollapseProvider ep = AutoPeerUtils.Get_IExpandCollapseProvider(ap);
					if(ep != null) {
						ret = new _AutomationPeer_Expand() { expandProvider = ep };
					}
				}
				return ret;
			};
			return func;
		}

		public static Type[] HandlingTypes() {
			return new Type[] { typeof(DependencyObject) };
		}

		public override bool? HasExpand() {
			return true;
		}
		public override bool DoExpand(bool expand) {
			if(expand)
				expandProvider.Expand();
			else
				expandProvider.Collapse();
			return true;
		}
		/// <summary>
		/// PartiallyExpanded counts as expanded; Collapsed and LeafNode count as not expanded.
		/// </summary>
		public override bool DoGetIsExpanded() {
			ExpandCollapseState state = expandProvider.ExpandCollapseState;
			return state == ExpandCollapseState.Expanded || state == ExpandCollapseState.PartiallyExpanded;
		}
	}
}
