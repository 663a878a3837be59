/*
 * Copies the text currently selected in the foreground window and returns it as a string,
 * restoring the earlier clipboard text afterwards. The copy is triggered either by sending WM_COPY
 * to the active window or by typing Ctrl+C into that window, or into the desktop when no window is
 * found. The clipboard is then read with the activity timeout. The work runs on a separate task,
 * and OutputResult writes its string to Result.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace UiPath.Core.Activities
{
    public class CopySelectedText : TaskAsyncCodeActivityWithResult<string>
    {
        #region Properties

        [Category("Options")]
        public bool SendWindowMessages { get; set; }

        [Category("Output")]
        public OutArgument Result { get; set; }

        [Category("Input")]
        public InArgument<int> TimeoutMS { get; set; }

        /// <summary>
        /// Saves the clipboard text before the copy and puts it back afterwards. One instance
        /// belongs to each activity object and is reused by every execution of it.
        /// </summary>
        private ClipboardWrapper _clipboard = new ClipboardWrapper();
        #endregion

        #region Constructors

        public CopySelectedText() : base()
        {
            // Design-time default of 5000 ms. The 30000 in ExecuteAsyncWithResult is only the
            // fallback passed to GetValueOrDefault.
            TimeoutMS = 5000;
        }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Result is an untyped OutArgument, so it is registered explicitly under the name
            // "Result".
            metadata.CacheOutArgument(Result, "Result");
        }
        #endregion

        #region Execute

        protected override Task<string> ExecuteAsyncWithResult(AsyncCodeActivityContext context,
            CancellationToken cancellationToken)
        {
            var timeout = context.GetValueOrDefault(TimeoutMS, 30000);

            return Task.Factory.StartNew(() =>
            {
                try
                {
                    // Runs before any copy, so the Restore in the finally block has the earlier
                    // text even when copying fails.
                    _clipboard.GetOriginalText();
                    string result = string.Empty;
                    Window window = null;
                    // Failing to get the active window is only traced. The window then stays null,
                    // which forces the Ctrl+C path against the desktop.
                    try
                    {
                        window = Window.FromActiveWindow();
                    }
                    catch (Exception ex)
                    {
                        AppLog.Instance.Trace(string.Format("Could not retreive active window! {0}", ex.Message));
                    }
                    if (SendWindowMessages && window != null)
                    {
                        try
                        {
                            // SendMessageTimeout waits at most 3000 ms. A zero result is only
                            // traced, and the clipboard is still read afterwards.
                            const uint WM_COPY = 0x0301;
                            UIntPtr result2 = UIntPtr.Zero;
                            NativeMethods.SendMessageTimeout(window.Handle, WM_COPY, UIntPtr.Zero, IntPtr.Zero,
                                SendMessageTimeoutFlags.SMTO_NORMAL, 3000U, ref result2);
                            if (result2 == UIntPtr.Zero)
                                AppLog.Instance.Trace("SendMessageTimeout didn't succeed");
                            result = _clipboard.GetText(false, timeout);
                        }
                        catch (Exception ex)
                        {
                            // Any failure in the message path is traced, and result stays the
                            // empty string.
                            AppLog.Instance.Trace(string.Format("Could not retreive active window! {0}", ex.Message));
                        }
                    }
                    else
                    {
                        var root = new UiElement();
                        if (window != null)
                            root.FromWindow(window);
                        else
                            root.FromDesktop();
                        // Holds Ctrl down, types c, then releases Ctrl, so the focused control
                        // performs its own copy.
                        root.WriteText("[d(ctrl)]c[u(ctrl)]");
                        result = _clipboard.GetText(false, timeout);
                    }
                    return result;
                }
                finally
                {
                    // Runs on every exit from the task, including exceptions.
                    _clipboard.Restore();
                }
            });
        }

        protected override void OutputResult(AsyncCodeActivityContext context, string result)
        {
            context.SetOutArgument(Result, result);
        }

        #endregion
    }
}
