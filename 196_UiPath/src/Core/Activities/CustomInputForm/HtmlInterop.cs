/*
 * Exposed to the page's script, which calls SetResult or Cancel; each call raises an event for the
 * hosting window.
 */
using System.Runtime.InteropServices;

namespace UiPath.Core.Activities.CustomInputForm {
    [ComVisible(true)]
    public class HtmlInterop {
        private string _result = string.Empty;

        public bool HasResult { get; private set; }

        public string GetResult() {
            return _result;
        }
        public void SetResult(string value) {
            // A null from script becomes empty, so GetResult never returns null; HasResult
            // separates a deliberately empty result from no result at all.
            _result = value ?? string.Empty;
            HasResult = true;
            ResultSet?.Invoke(this, _result);
        }

        public void Cancel() {
            Canceled?.Invoke(this);
        }

        public delegate void CanceledEventHandler(object sender);
        public event CanceledEventHandler Canceled;

        public delegate void ResultSetEventHandler(object sender, string result);
        public event ResultSetEventHandler ResultSet;
    }
}
