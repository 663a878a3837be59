using System.Windows;
using System.Windows.Input;

namespace UiPath.Studio.Plugin.Workflow
{
    /// <summary>
    /// Hosts a WPF element for the studio as an add-in: it reports and takes keyboard focus, shows or
    /// hides the element, and lets it go when disposed.
    /// </summary>
    public class UIElementAddInContract : IUIElementAddInContract
    {
        private UIElement _element;

        public UIElementAddInContract(UIElement element)
        {
            _element = element;
        }

        /// <summary>The hosted element; null once disposed.</summary>
        public UIElement Element => _element;

        public bool IsKeyboardFocusWithin => _element?.IsKeyboardFocusWithin == true;

        /// <summary>Lets the element take keyboard focus; returns this contract.</summary>
        public UIElementAddInContract MakeFocusable()
        {
            if (_element != null)
            {
                _element.Focusable = true;
            }

            return this;
        }

        public void SetKeyboardFocus()
        {
            if (_element != null)
            {
                Keyboard.Focus(_element);
            }
        }

        public void SetVisible(bool visible)
        {
            if (_element != null)
            {
                _element.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>The host shows the element now; the element is built already, so there is nothing to prepare.</summary>
        public void OnLoaded()
        {
        }

        public void Dispose()
        {
            _element = null;
        }
    }
}
