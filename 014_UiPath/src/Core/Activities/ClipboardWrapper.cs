/*
 * Reads and writes clipboard text with retries, and can save the current text and put it back
 * later. GetOriginalText stores the clipboard text in OriginalContent and then clears the
 * clipboard. Restore writes that text back, so the two calls go in that order around other
 * clipboard use.
 */
using System;
using UiPath.Core.Activities;
using UiPath.Core.Activities.Utilities;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Provides Get/Set operations with clipboard content
    /// </summary>
    public class ClipboardWrapper
    {
        public string OriginalContent { get; set; }

        public string GetText(bool clearAfter = false, int timeoutMS = 5000)
        {
            string text = string.Empty;
            const int delayMS = 100;
            // The retry count comes from the timeout at 100 ms per try: the default 5000 ms gives
            // 50 tries, and a timeout under 100 ms gives 0.
            int maxRetryCount = timeoutMS / delayMS;
            text = Retry.Do(() => {
                    return Setup.GetClipboardText();
            }, delayMS, maxRetryCount);
            
            if (clearAfter)
            {
                try
                {
                    // Clear the clipboard
                    // "set clipboard" seems to not always clean the current content, so other applications may take the old things 
                    Retry.Do(() => {
                        Setup.SetClipboardText("");
                    }, 50, 3);
                }
                catch (Exception e)
                {
                    // A failed clear is only traced, so the text already read is still returned.
                    AppLog.Instance.Trace($"Clear clipboard failed {e.Message}");
                }
            }

            return text;
        }

        public void SetText(string clipboardText)
        {
            Retry.Do(()=> { Setup.SetClipboardText(clipboardText); }, 50, 3);
        }

        public void Restore()
        {
            // Nothing is written back when no non-empty text was saved.
            if (string.IsNullOrEmpty(OriginalContent))
            {
                return;
            }
            try
            {
                // Restore the clipboard
                SetText(OriginalContent);
            }
            catch (Exception e)
            {
                AppLog.Instance.Trace($"Restore clipboard failed {e.Message}");
            }
        }

        public void GetOriginalText()
        {
            try
            {
                OriginalContent = GetText(true);
            }
            catch (Exception e)
            {
                AppLog.Instance.Trace($"Get text from clipboard failed {e.Message}");
            }
        }
    }
}
