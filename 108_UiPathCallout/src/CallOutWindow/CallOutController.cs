/*
 * Ties a form view to its callout window and turns the ways a callout can end into one
 * CalloutClose event. The constructor builds the window with a default style and subscribes to the
 * form's result and theme events and to the window's Closing and Closed events. A form result, the
 * close timer or the user closing the window can each end the callout. Three volatile flags record
 * which of these happened, because the System.Timers timer raises Elapsed on a thread-pool thread.
 * Reposition marks the window as showing, and only after that does a user close ask for
 * confirmation.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using Newtonsoft.Json;
using UiPath.Callout;
using UiPath.Callout.CalloutForm;
using UiPath.Callout.Interface;
using UiPath.Callout.Properties;

namespace UiPath.Callout.CallOutWindow
{
    internal class CallOutController : ICallOutController
    {
        public event CalloutResultHandler CalloutClose;
        private readonly IFormView _formView;
        private readonly CallOutWindow _callOutWindow;
        private Timer _timer;
        private volatile bool _formResultReceived = false;
        private volatile bool _timerExpired = false;
        private volatile bool _windowShowing = false;

        public CallOutController(IFormView formView, bool isWaitForCallourRenderComplete = true)
        {
            _formView = formView;
            _callOutWindow = new CallOutWindow(formView, new CallOutControlStyle(), isWaitForCallourRenderComplete);
            _callOutWindow.Closing += CallOutWindowClosing;
            _formView.FormResult += _formView_FormResult;
            _formView.ThemeApplied += FormViewOnThemeApplied;
            _callOutWindow.Closed += _callOutWindow_Closed;
        }

        private void FormViewOnThemeApplied(object sender, ThemeAppliedArgs e)
        {
            // Reads the theme JSON as a flat string-to-string map and uses only bodyColor.
            // Utils.ConvertCssColor turns it into a colour with white as the fallback, and the
            // window passes it to the control's background.
            var themeProps = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, string>>(e.ThemePropsJson);

            if (themeProps.TryGetValue("bodyColor", out var bodyColor))
            {
                System.Diagnostics.Trace.WriteLine(bodyColor);
                System.Windows.Media.Color color = Utils.ConvertCssColor(bodyColor, Colors.White);
                _callOutWindow.SetBackgroundColor(color);
            }
        }

        private void _callOutWindow_Closed(object sender, EventArgs e)
        {
            // Raises CalloutClose only when no form result was taken or the timer fired, because
            // _formView_FormResult already raised it otherwise. A timer close reports TimerExpired
            // true and Dismissed false. A close with neither a result nor a timer reports
            // Dismissed true.
            if (!_formResultReceived || _timerExpired)
            {
                CalloutClose?.Invoke(sender, new CalloutResultHandlerArgs()
                {
                    TimerExpired = _timerExpired,
                    FormResult = new CalloutForm.FormResultArgs()
                    {
                        Dismissed = !_timerExpired
                    }
                });
            }
        }

        private void _formView_FormResult(object sender, CalloutForm.FormResultArgs e)
        {
            // Set before the prompt, so a dismissal the user then cancels still counts as
            // received. From then on the Closing handler no longer prompts and the Closed handler
            // no longer raises.
            _formResultReceived = true;

            // A dismissal asks for confirmation first. Cancel is also the default button, and
            // choosing it keeps the callout open without raising anything.
            if (e.Dismissed && MessageBox.Show(Resource.CloseCalloutBody, Resource.CloseCalloutHeading,
                MessageBoxButton.OKCancel,
                MessageBoxImage.Asterisk, MessageBoxResult.Cancel, MessageBoxOptions.DefaultDesktopOnly) ==
                MessageBoxResult.Cancel)
            {
                return;
            }
            
            CalloutClose?.Invoke(sender, new CalloutResultHandlerArgs()
                {TimerExpired = false, FormResult = e});

            // Closes through the window's Dispatcher so the close runs on the window's thread
            // whatever thread raised the result. The Closing and Closed handlers then see
            // _formResultReceived already set.
            _callOutWindow.Dispatcher.Invoke(() => { _callOutWindow.Close(); });
        }

        private void CallOutWindowClosing(object sender, CancelEventArgs e)
        {
            // Prompts only when the user closes a window that Reposition has placed and no form
            // result or timer expiry has been recorded. Closes made by the controller itself set a
            // flag first and skip the prompt.
            if (!_formResultReceived && !_timerExpired && _windowShowing)
            {
                //we don't want the close dialog to be shown on first close (form go back -> close)
                //so we check that a form result has not received before
                if (MessageBox.Show(Resource.CloseCalloutBody, Resource.CloseCalloutHeading,
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Asterisk, MessageBoxResult.Cancel,
                    MessageBoxOptions.DefaultDesktopOnly) == MessageBoxResult.Cancel)
                {
                    // Cancelling the close leaves both the window and the timer running.
                    e.Cancel = true;
                    return;
                }
            }
            //we need check timer for null, because of windows closing would be called 
            //after the callout timer expire and dispose the timer 
            if (_timer != null)
            {
                // Reached by every close that is not cancelled, so the timer never outlives the
                // window.
                _timer.Stop();
                _timer.Dispose();
            }
        }

        public void RenderOffScreen()
        {
            _callOutWindow.RenderOffScreen();
        }

        public void Reposition(Rectangle targetRect, double calloutWidth, double calloutHeight, Rectangle screenWorkArea)
        {
            _callOutWindow.Reposition(targetRect, calloutWidth, calloutHeight, screenWorkArea);
            // Set only after positioning. Closing the off-screen render before this point
            // therefore skips the confirmation prompt.
            _windowShowing = true;
        }
        
        public void SetParent(IntPtr parentWindowHandle)
        {
            WindowHelper.OwnWindow(_callOutWindow, parentWindowHandle);
        }

        public void SetCloseTimer(int timeInSeconds)
        {
            // Zero or negative means no timer. The callout then stays until a form result arrives
            // or the user closes it.
            if (timeInSeconds <= 0)
            {
                return;   
            }
            // Seconds to milliseconds, e.g. 30 becomes 30000. AutoReset false makes the timer fire
            // only once.
            _timer = new Timer(timeInSeconds * 1000)
            {
                AutoReset = false
            };
            _timer.Elapsed += (s, ev) =>
            {
                // Set before the close so the Closing handler skips the prompt and the Closed
                // handler reports a timer expiry.
                _timerExpired = true;
                _callOutWindow.Dispatcher.Invoke(() => { _callOutWindow.Close(); });
            };
            _timer.Start();
        }

        public Window GetWindow()
        {
            return _callOutWindow;
        }
    }
}
