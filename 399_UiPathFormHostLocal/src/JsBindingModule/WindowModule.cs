/*
 * Lets the form page close its WPF window, and guards closing by the user with a confirmation
 * prompt. The prompt is skipped at design time while the form is clean, and once the form timeout
 * has elapsed. Page code sets and clears the dirty flag, and a successful close unhooks the prompt
 * before setting the dialog result.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using UiPath.Form.Host.Local.Utilities;
using Microsoft.Web.WebView2.Wpf;

namespace UiPath.Form.Host.Local.JsBindingModule
{
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class WindowModule
    {
        private readonly Window _window;
        private readonly string _closeMessage;
        private bool _isDirtyForm;
        private bool _isDesignTime;
        private WebView2 _browser;


        public WindowModule(Window window, bool isDesignTime, bool isCallingActivityCallout,WebView2 browser=null)
        {
            _window = window;
            _browser = browser;
            _window.Closing += WindowOnClosing;
            _isDesignTime = isDesignTime;
            // Picks the prompt: callout text or form text at design time, run-time text otherwise.
            _closeMessage = isDesignTime ?
                isCallingActivityCallout ?
                Properties.Resources.CalloutWindowClosingMessageDesignTime :
                Properties.Resources.FormWindowClosingMessageDesignTime
            : Properties.Resources.FormWindowClosingMessageRunTime;
        }

        public void CloseWindowWithSuccess()
        {
            try
            {
                // Unhooked first, so closing through DialogResult does not show the confirmation
                // prompt.
                _window.Closing -= WindowOnClosing;
                this.CloseWindow(true);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void SetDirtyFormFlag()
        {
            this._isDirtyForm = true;
        }
        public void ClearDirtyFormFlag()
        {
            this._isDirtyForm = false;
        }

        protected virtual void CloseWindow(bool dialogResult)
        {
            // Runs on the window's dispatcher so callers on other threads can close it. The
            // browser is disposed before DialogResult is set, and setting DialogResult closes a
            // window shown as a dialog.
            _window.Dispatcher.Invoke(() =>
            {
                _browser?.Dispose();
                _window.DialogResult = dialogResult;
            });
        }

        private void WindowOnClosing(object sender, CancelEventArgs e)
        {
            if (_isDesignTime && !_isDirtyForm)
            {
                return;
            }
            if (FormTimeoutUtils.IsFormTimeElapsed)
            {
                return;
            }
            var result = this.ShowMessageBoxOnParent(_closeMessage, Properties.Resources.WarningText, MessageBoxButton.OKCancel, MessageBoxImage.Warning);
            // Any answer other than OK cancels the close.
            e.Cancel = result != MessageBoxResult.OK;
        }

        private MessageBoxResult ShowMessageBoxOnParent(string message, string title, MessageBoxButton button, MessageBoxImage image)
        {
            var result = MessageBoxResult.None;

            // Invoke is synchronous, so result holds the user's choice before it is returned;
            // owning the box by the window keeps it on top of that window.
            this._window.Dispatcher.Invoke(() => {
                result = MessageBox.Show(this._window, message, title, button, image);
            });

            return result;
        }
    }
}
