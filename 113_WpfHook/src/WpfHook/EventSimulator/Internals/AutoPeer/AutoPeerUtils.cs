using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace WpfHook.EventSimulator.Internals.AutoPeer
{
    static class AutoPeerUtils
    {
        /// <summary>The automation peer of a UI or content element; null for other objects.</summary>
        public static AutomationPeer CreateAutomationPeerFor(DependencyObject d)
        {
            if (d is UIElement uie)
                return UIElementAutomationPeer.CreatePeerForElement(uie);
            if (d is ContentElement ce)
                return ContentElementAutomationPeer.CreatePeerForElement(ce);
            return null;
        }

        public static IToggleProvider Get_IToggleProvider(AutomationPeer ap)
        {
            return ap.GetPattern(PatternInterface.Toggle) as IToggleProvider;
        }

        public static IExpandCollapseProvider Get_IExpandCollapseProvider(AutomationPeer ap)
        {
            return ap.GetPattern(PatternInterface.ExpandCollapse) as IExpandCollapseProvider;
        }
    }
}
