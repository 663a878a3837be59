using System.Windows;

namespace WpfHook.WpfHook
{
    static class Utility
    {
        /// <summary>The object's type name, with its Name in brackets when it has one: "Button[okButton]".</summary>
        public static string GetDebuggingControlType(DependencyObject d)
        {
            if (d == null)
                return "null";
            var name = (d as FrameworkElement)?.Name;
            return string.IsNullOrEmpty(name) ? d.GetType().Name : d.GetType().Name + "[" + name + "]";
        }
    }
}
