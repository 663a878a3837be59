using System.Windows;
using Search.Contracts.Internal;
using WpfHook.Search.Element.ControlHandlers;

namespace WpfHook.Search.Element
{
    /// <summary>
    /// The default WPF handler and the custom handlers, each for the controls below a custom
    /// parent of the types it handles.
    /// </summary>
    static class AllControlHandlers
    {
        public static readonly IControlHandler DefaultWpfHandler = new WpfControlHandler();

        static readonly ICustomControlHandler[] CustomHandlers =
        {
            new PhilipsControlHandler(),
            new SapNwbcControlHandler(),
        };

        /// <summary>
        /// The custom handler of the nearest object, from the given one up its ancestors, whose type
        /// a custom handler handles; null when there is none.
        /// </summary>
        public static ICustomControlHandler CustomControlHandler_ForDependencyObject(DependencyObject d)
        {
            for (var o = d; o != null; o = Tree.GetParent(o))
            {
                var type = o.GetType();
                foreach (var handler in CustomHandlers)
                    if (handler.Handles(type))
                        return handler;
            }
            return null;
        }
    }
}
