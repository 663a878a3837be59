// Stand-in for the IPC library's per-call message: hands the service the caller's callback.
// It stands in the outer namespace, where the callers (which import System.Windows.Forms as
// well) find it before that library's Message struct.
using System;

namespace UiPath
{
    public class Message
    {
        internal Func<Type, object> CallbackFactory { get; set; }

        /// <summary>How long the call may take instead of the client's timeout; not sent.</summary>
        [Newtonsoft.Json.JsonIgnore]
        public TimeSpan? RequestTimeout { get; set; }

        public TCallback GetCallback<TCallback>() where TCallback : class => (TCallback)CallbackFactory(typeof(TCallback));
    }
}
